// Stand-in for the DAO collections (Microsoft.Office.Interop.Access.Dao.TableDefs, Fields, Indexes,
// QueryDefs, Relations, Containers, Documents): foreach, and Count / this[이름 또는 번호]
// (없으면 COMException 3265) where the code uses them.
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace Microsoft.Office.Interop.Access.Dao
{
    /// <summary>
    /// Unlike DAO, TableDefs, Indexes, QueryDefs, Relations and Documents have no indexer here,
    /// Containers cannot be enumerated, and only the members shown exist.
    /// </summary>
    public class TableDefs : IEnumerable<TableDef>
    {
        readonly List<TableDef> items;
        internal TableDefs(List<TableDef> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator<TableDef> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Fields : IEnumerable<Field>
    {
        readonly List<Field> items;
        internal Fields(List<Field> items) { this.items = items; }
        public Field this[object index] { get { return Lookup.Find(items, index, x => x.Name, 3265); } }
        public IEnumerator<Field> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Indexes : IEnumerable<Index>
    {
        readonly List<Index> items;
        internal Indexes(List<Index> items) { this.items = items; }
        public IEnumerator<Index> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class QueryDefs : IEnumerable<QueryDef>
    {
        readonly List<QueryDef> items;
        internal QueryDefs(List<QueryDef> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator<QueryDef> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Relations : IEnumerable<Relation>
    {
        readonly List<Relation> items;
        internal Relations(List<Relation> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator<Relation> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Containers
    {
        readonly List<Container> items;
        internal Containers(List<Container> items) { this.items = items; }
        public Container this[object index] { get { return Lookup.Find(items, index, x => x.Name, 3265); } }
    }

    public class Documents : IEnumerable<Document>
    {
        readonly List<Document> items;
        internal Documents(List<Document> items) { this.items = items; }
        public IEnumerator<Document> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
