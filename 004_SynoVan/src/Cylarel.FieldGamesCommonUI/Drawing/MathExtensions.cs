/*
 * Swaps two values of any type through their references.
 */
namespace Cylarel.FieldGamesCommonUI.Drawing
{
    public static class MathExtensions
    {
        /// <summary>
        /// Exchanges two values.
        /// </summary>
        public static void Swap<T>(ref T first, ref T second)
        {
            // Keeps the first value before the next line overwrites it.
            var temp = first;
            first = second;
            second = temp;
        }
    }
}
