// Resource ids, as Android's aapt would generate them from Resources/ (values/strings.xml, values/styles.xml).
// Each constant names one resource; the value is its aapt-style id (0x7f + type + entry).

namespace Cylarel.Digger
{
    /// <summary>
    /// The ids of the application's resources.
    /// </summary>
    public partial class Resource
    {
        /// <summary>
        /// The ids of the strings in values/strings.xml.
        /// </summary>
        public partial class String
        {
            public const int ApplicationName = 0x7f0b0000;
            public const int BestResultsCountText = 0x7f0b001d;
            public const int ClearResultsText = 0x7f0b0002;
            public const int ClickHearToContinueText = 0x7f0b0003;
            public const int HeaderText = 0x7f0b0007;
            public const int HelpButtonText = 0x7f0b0008;
            public const int LevelText = 0x7f0b000b;
            public const int NextLevelText = 0x7f0b000d;
            public const int PlaySoundText = 0x7f0b000f;
            public const int RateGame = 0x7f0b0010;
            public const int RestartButtonText = 0x7f0b0011;
            public const int ResultsHeaderText = 0x7f0b0012;
            public const int SettingsText = 0x7f0b0013;
            public const int ShowScreenControlsText = 0x7f0b0014;
            public const int cancel = 0x7f0b0015;
            public const int champion = 0x7f0b0016;
            public const int dontShowAgain = 0x7f0b0017;
            public const int enterYourName = 0x7f0b0018;
            public const int pretender = 0x7f0b0019;
            public const int rateNow = 0x7f0b001a;
            public const int remindLater = 0x7f0b001b;
            public const int saveSettings = 0x7f0b001e;
            public const int str_continue = 0x7f0b001c;
        }

        /// <summary>
        /// The ids of the styles in values/styles.xml.
        /// </summary>
        public partial class Style
        {
            public const int DialogTheme = 0x7f0c0000;
            public const int Theme_Splash = 0x7f0c0001;
        }
    }
}
