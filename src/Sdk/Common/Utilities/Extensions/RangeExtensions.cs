namespace Torritix.TechHub.Sdk.Common.Utilities.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Extensions on values and their distributions over ranges.</summary>
    public static class RangeExtensions
    {
        /// <summary>Tells whether the value lies from <paramref name="from"/> to <paramref name="to"/>, both included.</summary>
        public static bool Between<T>(this T value, T from, T to)
            where T : IComparable<T>
        {
            // Both ends included, so 1 to 25 and 26 to 50 don't overlap on integers; from above to
            // matches nothing.
            return value.CompareTo(from) >= 0 && value.CompareTo(to) <= 0;
        }

        /// <summary>Gets the count at the value, 0 where there is none.</summary>
        public static int CountAt<T>(this IReadOnlyDictionary<T, int> distribution, T value)
        {
            // A missing value counts 0 instead of throwing.
            return distribution.GetValueOrDefault(value);
        }

        /// <summary>Sums the counts of the values from <paramref name="from"/> to <paramref name="to"/>, both included.</summary>
        public static int SumInRange<T>(this IReadOnlyDictionary<T, int> distribution, T from, T to)
            where T : IComparable<T>
        {
            // Example: {0: 1, 20: 1, 25: 1, 50: 1} from 1 to 25 gives 2; an empty distribution
            // gives 0.
            return distribution.Where(x => x.Key.Between(from, to)).Sum(x => x.Value);
        }
    }
}
