// Stand-in for the builder host framework: a read-only lookup table.
namespace torneTec.Veos.Common.Libraries.BuilderTypes.Collections
{
    public interface ILookupTable<TKey, TValue>
    {
        TKey[] Keys { get; }

        TValue this[TKey key] { get; }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore.Collections
{
    using System.Collections.Generic;
    using System.Linq;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Collections;

    public class LookupTable<TKey, TValue> : ILookupTable<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> items;

        public LookupTable(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            this.items = items.ToDictionary(item => item.Key, item => item.Value);
        }

        public TKey[] Keys
        {
            get { return this.items.Keys.ToArray(); }
        }

        public TValue this[TKey key]
        {
            get { return this.items[key]; }
        }
    }
}
