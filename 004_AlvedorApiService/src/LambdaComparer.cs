/*
 * Wraps two delegates as an IEqualityComparer<T>, so that collections and LINQ can compare T by
 * caller-supplied rules; the equality delegate is only reached when both arguments are non-null.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service
{
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly System.Func<T, T, bool> _equalityComparer;
        private readonly System.Func<T, int> _getHashCode;

        public LambdaComparer(System.Func<T, T, bool> equalityComparer, System.Func<T, int> getHashCode)
        {
            _equalityComparer = equalityComparer;
            _getHashCode = getHashCode;
        }

        public bool Equals(T first, T second)
        {
            // Two nulls count as equal and one null as unequal, so the equality delegate never
            // receives a null argument.
            if (first == null && second == null) return true;
            else if (first == null || second == null) return false;
            else return _equalityComparer(first, second);
        }

        /// <summary>
        /// The hash delegate gets the value as passed, null included.
        /// </summary>
        public int GetHashCode(T value)
        {
            return _getHashCode(value);
        }
    }
}
