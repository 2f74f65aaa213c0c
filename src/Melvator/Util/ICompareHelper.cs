/*
 * Combines IComparer and IEqualityComparer for T and adds comparison and equality against an
 * untyped object.
 */
using System.Collections.Generic;

namespace Melvator.Util
{
    public interface ICompareHelper<T> : IComparer<T>, IEqualityComparer<T>
    {
        int CompareObject(T x, object y);
        bool EqualsObject(T x, object y);
    }
}
