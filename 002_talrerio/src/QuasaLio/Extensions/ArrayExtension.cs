using System;
namespace QuasaLio.Extensions
{
    public static class ArrayExtension
    {

        /// <summary>
        /// Check the item at a specific index exists
        /// </summary>
        /// <returns><c>true</c>, if bounds was ined, <c>false</c> otherwise.</returns>
        /// <param name="array">Array.</param>
        /// <param name="index">Index.</param>
        public static bool InBounds(this Array array, int index)
        {
            // Throws NullReferenceException on a null array. For length 3, indexes 0 to 2 are true
            // and -1 and 3 are false.
            return index >= 0 && index < array.Length;
        }
    }
}
