/*
 * Plain settings for a sound: the file to play and flags for looping and stopping it.
 */
namespace Cylarel.FieldGamesCommonUI.Media
{
    public class SoundProperties
    {
        public bool LoopSound { get; set; }

        public string SoundFileName { get; set; }

        public bool StopSound { get; set; }
    }
}
