/*
 * Builds a vertical form in code from the settings string passed in the intent. On save it writes
 * the edited settings back as a string in a result intent and closes. The widgets are kept in
 * fields so the click handler can read them. Settings that are not on the form pass through
 * unchanged from what LoadFromString set.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;

using Cylarel.Digger.Engine;

namespace Cylarel.Digger
{
    /// <summary>
    /// The screen where the player edits the game settings that <see cref="FieldGamesBaseModel.BaseGameSettings.Reset"/> restores.
    /// It takes the settings from the <see cref="DiggerGame.GameSettingsExtra"/> extra and gives them back in the same extra.
    /// </summary>
    [Activity(Label = "@string/SettingsText", Theme = "@style/DialogTheme")]
    public class SettingsActivity : Activity
    {
        #region Fields

        private readonly GameSettings settings = new GameSettings();
        private CheckBox playSoundCheckBox;
        private CheckBox showScreenControlsCheckBox;
        private EditText bestResultsCountText;

        #endregion Fields

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Loaded before the widgets are built, since their initial values come from these
            // settings.
            settings.LoadFromString(Intent.GetStringExtra(DiggerGame.GameSettingsExtra));

            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            layout.AddView(new TextView(this) { Text = Resources.GetString(Resource.String.SettingsText) });
            layout.AddView(playSoundCheckBox = new CheckBox(this)
            {
                Text = Resources.GetString(Resource.String.PlaySoundText),
                Checked = settings.PlaySound
            });
            layout.AddView(showScreenControlsCheckBox = new CheckBox(this)
            {
                Text = Resources.GetString(Resource.String.ShowScreenControlsText),
                Checked = settings.ShowScreenControls
            });
            layout.AddView(new TextView(this) { Text = Resources.GetString(Resource.String.BestResultsCountText) });
            // The count is shown as free text, and nothing limits the field to digits, so the save
            // handler checks it.
            layout.AddView(bestResultsCountText = new EditText(this) { Text = settings.BestResultsCount.ToString() });

            var saveButton = new Button(this) { Text = Resources.GetString(Resource.String.saveSettings) };
            saveButton.Click += SaveButton_Click;
            layout.AddView(saveButton);

            SetContentView(layout);
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            settings.PlaySound = playSoundCheckBox.Checked;
            settings.ShowScreenControls = showScreenControlsCheckBox.Checked;
            // A non-number, zero or a negative count is ignored and the loaded value kept: "abc"
            // or "0" leave it unchanged, while "15" replaces it.
            if (int.TryParse(bestResultsCountText.Text, out var bestResultsCount) && bestResultsCount > 0)
            {
                settings.BestResultsCount = bestResultsCount;
            }

            var data = new Intent();
            data.PutExtra(DiggerGame.GameSettingsExtra, settings.ToStoreString());
            // Only this path sets a result. Backing out without saving gives the caller Android's
            // cancelled result with no settings string.
            SetResult(Result.Ok, data);
            Finish();
        }

        #endregion Methods
    }
}
