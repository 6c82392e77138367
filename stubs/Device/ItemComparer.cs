// The stand-in for the phone's renderer and touch screen: list items are told apart by identity,
// values (strings, numbers) by equality.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TalveVio.Device
{
    internal sealed class ItemComparer : IEqualityComparer<object>
    {
        public static readonly ItemComparer Instance = new ItemComparer();

        public new bool Equals(object x, object y)
        {
            return IsValue(x) || IsValue(y) ? object.Equals(x, y) : ReferenceEquals(x, y);
        }

        public int GetHashCode(object obj)
        {
            return IsValue(obj) ? obj.GetHashCode() : RuntimeHelpers.GetHashCode(obj);
        }

        private static bool IsValue(object obj)
        {
            return obj is string || (obj != null && obj.GetType().IsValueType);
        }
    }
}
