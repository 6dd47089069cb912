// Stand-in for the Access Properties collection and Property object
// (Microsoft.Office.Interop.Access.Properties / Property) of forms, reports and controls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Microsoft.Office.Interop.Access
{
    /// <summary>파일이 준 속성만 있다. 없는 속성을 읽으면 COMException(2455).</summary>
    public class Properties : IEnumerable<Property>
    {
        readonly List<Property> items;

        internal Properties(IEnumerable<KeyValuePair<string, object>> values)
        {
            items = values.Select(kv => new Property(kv.Key, kv.Value)).ToList();
        }

        public Property this[object index]
        {
            get { return Lookup.Find(items, index, p => p.Name, 2455); }
        }

        public IEnumerator<Property> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Property
    {
        internal Property(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public dynamic Value { get; private set; }
    }
}
