/*
 * Four result-bar outcomes, each pinned to an explicit integer, zero through three.
 */
namespace Cylarel.FieldGamesBaseModel
{
    public enum ResultBarState
    {
        Champion = 0,
        Looser = 1,
        Pretender = 2,
        Winner = 3
    }
}
