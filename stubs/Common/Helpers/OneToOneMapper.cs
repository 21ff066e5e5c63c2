// Stand-in for OneToOneMapper of the maker's Enterprise.Common library: maps each source value to its one target value.
using System.Collections;
using System.Collections.Generic;

namespace Enterprise.Common.Helpers
{
    public sealed class OneToOneMapper<TSource, TTarget> : IEnumerable<KeyValuePair<TSource, TTarget>>
    {
        private readonly Dictionary<TSource, TTarget> _map = new Dictionary<TSource, TTarget>();

        public void Add(TSource source, TTarget target)
        {
            _map.Add(source, target);
        }

        public TTarget Map(TSource source)
        {
            return _map[source];
        }

        public IEnumerator<KeyValuePair<TSource, TTarget>> GetEnumerator()
        {
            return _map.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
