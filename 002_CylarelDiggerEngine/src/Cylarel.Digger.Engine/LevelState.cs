/*
 * Records the player-object count and game score at layer start for the level with a fixed Id.
 */
namespace Cylarel.Digger.Engine
{
    public class LevelState
    {
        public int AvailablePlayerObjectsAtLayerStart { get; set; }

        public int GameScoreAtLayerStart { get; set; }

        public int Id { get; private set; }

        public LevelState(int id)
        {
            Id = id;
        }
    }
}
