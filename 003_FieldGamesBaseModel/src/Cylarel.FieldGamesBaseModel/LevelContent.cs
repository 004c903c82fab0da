/*
 * Plain holder pairing a level's numeric Id with its content string.
 */
namespace Cylarel.FieldGamesBaseModel {
    public class LevelContent {
        public string Content { get; set; }
        public int Id { get; set; }
    }
}
