// Stand-in for the DAO objects (Microsoft.Office.Interop.Access.Dao): TableDef, Field, Index,
// QueryDef, Relation, Container, Document, Recordset, Properties/Property and the enums the code names.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using StandIn;

namespace Microsoft.Office.Interop.Access.Dao
{
    public class TableDef
    {
        internal TableDef(XElement e)
        {
            Name = DatabaseFile.NameOf(e);
            Attributes = (int?)e.Attribute("Attributes") ?? 0;
            Fields = new Fields(e.Elements("Field").Select(f => new Field(f)).ToList());
            Indexes = new Indexes(e.Elements("Index").Select(x => new Index(x)).ToList());
        }

        public string Name { get; private set; }
        public int Attributes { get; private set; }
        public Fields Fields { get; private set; }
        public Indexes Indexes { get; private set; }
    }

    /// <summary>테이블 정의, 인덱스, 관계, 레코드셋의 필드. 값은 레코드셋의 필드만 있다.</summary>
    public class Field
    {
        internal Field(string name, params KeyValuePair<string, object>[] properties)
        {
            Name = name;
            Properties = new Properties(properties);
        }

        /// <summary>테이블 정의의 필드: 특성이 모두 속성이다.</summary>
        internal Field(XElement e)
        {
            Name = DatabaseFile.NameOf(e);
            Type = (short?)(int?)e.Attribute("Type") ?? 10;
            Size = (int?)e.Attribute("Size") ?? 0;
            Attributes = (int?)e.Attribute("Attributes") ?? 0;
            Properties = new Properties(DatabaseFile.PropertiesOf(e));
        }

        public string Name { get; private set; }
        public short Type { get; private set; }
        public int Size { get; private set; }
        public int Attributes { get; private set; }
        public string ForeignName { get; internal set; }
        public Properties Properties { get; private set; }
        public dynamic Value { get; internal set; }
    }

    public class Index
    {
        internal Index(XElement e)
        {
            Primary = (bool?)e.Attribute("Primary") ?? false;
            Unique = (bool?)e.Attribute("Unique") ?? Primary;
            Fields = new Fields(((string)e.Attribute("Fields") ?? "").Split(';').Select(s => s.Trim())
                .Where(s => s.Length > 0).Select(s => new Field(s)).ToList());
        }

        public bool Primary { get; private set; }
        public bool Unique { get; private set; }
        public Fields Fields { get; private set; }
    }

    public class QueryDef
    {
        internal QueryDef(XElement e)
        {
            Name = DatabaseFile.NameOf(e);
            SQL = (string)e.Attribute("SQL") ?? "";
        }

        public string Name { get; private set; }
        public string SQL { get; private set; }
    }

    public class Relation
    {
        internal Relation(XElement e)
        {
            Name = DatabaseFile.NameOf(e);
            Table = (string)e.Attribute("Table");
            ForeignTable = (string)e.Attribute("ForeignTable");
            Attributes = (int?)e.Attribute("Attributes") ?? 0;
            Fields = new Fields(e.Elements("Field").Select(f => new Field(DatabaseFile.NameOf(f)) { ForeignName = (string)f.Attribute("ForeignName") }).ToList());
        }

        public string Name { get; private set; }
        /// <summary>기본 테이블.</summary>
        public string Table { get; private set; }
        /// <summary>참조하는 테이블.</summary>
        public string ForeignTable { get; private set; }
        public int Attributes { get; private set; }
        public Fields Fields { get; private set; }
    }

    public class Container
    {
        internal Container(string name, IEnumerable<string> documents)
        {
            Name = name;
            Documents = new Documents(documents.Select(d => new Document(d)).ToList());
        }

        public string Name { get; private set; }
        public Documents Documents { get; private set; }
    }

    public class Document
    {
        internal Document(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>열 때 모든 행을 읽어 두는 레코드셋. Fields는 현재(첫) 레코드: Value와 Properties["Value"].</summary>
    public class Recordset
    {
        internal Recordset(List<object[]> rows, string[] names)
        {
            // Counts every row at once; a DAO dynaset reports only the records reached so far
            // until MoveLast.
            RecordCount = rows.Count;
            Fields = new Fields(names.Select((n, i) =>
            {
                // Fields always show the first row, since there is no way to move to another
                // record, and an empty result gives null where DAO raises error 3021.
                object v = rows.Count > 0 ? rows[0][i] : null;
                return new Field(n, new KeyValuePair<string, object>("Value", v)) { Value = v };
            }).ToList());
        }

        public int RecordCount { get; private set; }
        public Fields Fields { get; private set; }

        /// <summary>행은 열 때 모두 읽어 두었으므로 닫아도 놓을 것이 없다.</summary>
        public void Close()
        {
        }
    }

    /// <summary>파일이 준 속성만 있다. 없는 속성을 읽으면 COMException(3270).</summary>
    public class Properties : IEnumerable<Property>
    {
        readonly List<Property> items;

        internal Properties(IEnumerable<KeyValuePair<string, object>> values)
        {
            items = values.Select(kv => new Property(kv.Key, kv.Value)).ToList();
        }

        public Property this[object index]
        {
            get { return Lookup.Find(items, index, p => p.Name, 3270); }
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
        /// <summary>
        /// Read-only here; in DAO, Property.Value can be assigned.
        /// </summary>
        public dynamic Value { get; private set; }
    }

    public enum TableDefAttributeEnum { dbSystemObject = -2147483646, dbHiddenObject = 1 }
    public enum RecordsetTypeEnum { dbOpenForwardOnly = 8 }
    public enum RecordsetOptionEnum { dbFailOnError = 128 }
}
