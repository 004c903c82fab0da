/*
 * Three plain enumerations: what a field cell holds, the fill states of earth, and the two
 * EneyMode values.
 */
namespace Cylarel.Digger.Engine
{
    public enum CellState
    {
        Bonus,
        Digger,
        Earth,
        Emerald,
        Empty,
        Gold,
        Hobbin,
        Nest,
        Nobbin
    }

    public enum EarthState
    {
        Filled,
        EmptyBottom,
        EmptyLeft,
        EmptyRight,
        EmptyTop
    }

    public enum EneyMode
    {
        Hobbin,
        Nobbin
    }
}
