// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table): a Dictionary<object, object>
// whose indexer returns null for a missing key and whose enumerator yields System.Collections.DictionaryEntry.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(IDictionary<object, object> copyFrom) : base(copyFrom)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }

        // Used by `foreach (DictionaryEntry e in table)`.
        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
                yield return new DictionaryEntry(pair.Key, pair.Value);
        }
    }
}
