// Stand-in for DisposableCollection of the maker's Enterprise.Common library: a list that disposes its items with itself.
using System;
using System.Collections.Generic;

namespace Enterprise.Common.Collections
{
    public sealed class DisposableCollection<T> : List<T>, IDisposable where T : IDisposable
    {
        public DisposableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public void Dispose()
        {
            ForEach(item => item.Dispose());
        }
    }
}
