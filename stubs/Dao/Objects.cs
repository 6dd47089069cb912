// Stand-in for the DAO objects (Microsoft.Office.Interop.Access.Dao): TableDef, Field, Index,
// QueryDef, Relation, Container, Document, Recordset, Properties/Property and the enums the code names.
using System;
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
            Properties = Properties.Of(e);
            Fields = new Fields(e.Elements("Field").Select((f, i) => Field.FromXml(f, i)).ToList());
            Indexes = new Indexes(e.Elements("Index").Select(x => new Index(x)).ToList());
        }

        public string Name { get; private set; }
        public int Attributes { get; private set; }
        public Fields Fields { get; private set; }
        public Indexes Indexes { get; private set; }
        public Properties Properties { get; private set; }
    }

    /// <summary>테이블 정의, 인덱스, 관계, 레코드셋의 필드. 값은 레코드셋의 필드만 있다.</summary>
    public class Field
    {
        Func<object> value;

        Field() { }

        internal static Field FromXml(XElement e, int ordinal)
        {
            short type = (short?)(int?)e.Attribute("Type") ?? 10;
            List<Property> props = Properties.Of(e).ToList();
            if (e.Attribute("OrdinalPosition") == null)
                props.Add(new Property("OrdinalPosition", (short)ordinal));
            return new Field
            {
                Name = DatabaseFile.NameOf(e),
                Type = type,
                Size = (int?)e.Attribute("Size") ?? DaoType.DefaultSize(type),
                Attributes = (int?)e.Attribute("Attributes") ?? (type == 10 || type == 11 || type == 12 ? 2 : 1),
                OrdinalPosition = (short?)(int?)e.Attribute("OrdinalPosition") ?? (short)ordinal,
                Properties = new Properties(props),
            };
        }

        /// <summary>인덱스/관계의 필드.</summary>
        internal static Field Named(string name, string foreignName)
        {
            return new Field { Name = name, ForeignName = foreignName, Type = 10, Properties = new Properties(new[] { new Property("Name", name) }) };
        }

        /// <summary>레코드셋의 필드: 값은 현재 레코드에서 읽는다.</summary>
        internal static Field Column(string name, short type, short ordinal, Func<object> value)
        {
            return new Field
            {
                Name = name, Type = type, Size = DaoType.DefaultSize(type), OrdinalPosition = ordinal, value = value,
                Properties = new Properties(new[] { new Property("Name", name), new Property("Type", type), new Property("Value", value) }),
            };
        }

        public string Name { get; private set; }
        public short Type { get; private set; }
        public int Size { get; private set; }
        public int Attributes { get; private set; }
        public short OrdinalPosition { get; private set; }
        public string ForeignName { get; private set; }
        public Properties Properties { get; private set; }

        public dynamic Value
        {
            get
            {
                if (value == null)
                    throw Lookup.Error(3219, "잘못된 작업입니다.");
                return value();
            }
            set { throw Lookup.Error(3020, "AddNew 또는 Edit 없이 Update 또는 CancelUpdate를 사용했습니다."); }
        }
    }

    public class Index
    {
        internal Index(XElement e)
        {
            Name = DatabaseFile.NameOf(e);
            Primary = (bool?)e.Attribute("Primary") ?? false;
            Unique = (bool?)e.Attribute("Unique") ?? Primary;
            Fields = new Fields(((string)e.Attribute("Fields") ?? "").Split(';').Select(s => s.Trim())
                .Where(s => s.Length > 0).Select(s => Field.Named(s, null)).ToList());
        }

        public string Name { get; private set; }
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
            Properties = Properties.Of(e);
        }

        public string Name { get; private set; }
        public string SQL { get; private set; }
        public Properties Properties { get; private set; }
    }

    public class Relation
    {
        internal Relation(XElement e)
        {
            Name = DatabaseFile.NameOf(e);
            Table = (string)e.Attribute("Table");
            ForeignTable = (string)e.Attribute("ForeignTable");
            Attributes = (int?)e.Attribute("Attributes") ?? 0;
            Fields = new Fields(e.Elements("Field").Select(f => Field.Named(DatabaseFile.NameOf(f), (string)f.Attribute("ForeignName"))).ToList());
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

    /// <summary>열 때 모든 행을 읽어 두는 레코드셋. Fields는 현재 레코드.</summary>
    public class Recordset
    {
        readonly List<object[]> rows;
        int position;

        internal Recordset(List<object[]> rows, string[] names, short[] types)
        {
            this.rows = rows;
            Fields = new Fields(names.Select((n, i) => Field.Column(n, types[i], (short)i, () => Current(i))).ToList());
        }

        object Current(int column)
        {
            if (EOF)
                throw Lookup.Error(3021, "현재 레코드가 없습니다.");
            return rows[position][column];
        }

        public int RecordCount { get { return rows.Count; } }
        public Fields Fields { get; private set; }
        public bool EOF { get { return position >= rows.Count; } }

        public void MoveNext()
        {
            if (EOF)
                throw Lookup.Error(3021, "현재 레코드가 없습니다.");
            position++;
        }

        public void Close() { }
    }

    /// <summary>파일이 준 속성만 있다. 없는 속성을 읽으면 COMException(3270).</summary>
    public class Properties : IEnumerable<Property>
    {
        readonly List<Property> items;

        internal Properties(IEnumerable<Property> items) { this.items = items.ToList(); }

        internal static Properties Of(XElement e)
        {
            return new Properties(DatabaseFile.PropertiesOf(e).Select(kv => new Property(kv.Key, kv.Value)));
        }

        public int Count { get { return items.Count; } }

        public Property this[object index]
        {
            get { return Lookup.Find(items, index, p => p.Name, 3270, "속성"); }
        }

        /// <summary>없으면 null.</summary>
        internal object Get(string name)
        {
            Property p = items.FirstOrDefault(x => Lookup.Same(x.Name, name));
            return p == null ? null : p.Value;
        }

        public IEnumerator<Property> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Property
    {
        object value;
        readonly Func<object> live;

        internal Property(string name, object value)
        {
            Name = name;
            this.value = value;
        }

        internal Property(string name, Func<object> live)
        {
            Name = name;
            this.live = live;
        }

        public string Name { get; private set; }

        public dynamic Value
        {
            get { return live != null ? live() : value; }
            set { this.value = value; }
        }
    }

    public enum TableDefAttributeEnum { dbAttachExclusive = 65536, dbAttachSavePWD = 131072, dbSystemObject = -2147483646, dbAttachedTable = 1073741824, dbAttachedODBC = 536870912, dbHiddenObject = 1 }
    public enum RecordsetTypeEnum { dbOpenTable = 1, dbOpenDynaset = 2, dbOpenSnapshot = 4, dbOpenForwardOnly = 8, dbOpenDynamic = 16 }
    public enum RecordsetOptionEnum { dbDenyWrite = 1, dbDenyRead = 2, dbReadOnly = 4, dbAppendOnly = 8, dbInconsistent = 16, dbConsistent = 32, dbSQLPassThrough = 64, dbFailOnError = 128, dbForwardOnly = 256, dbSeeChanges = 512, dbRunAsync = 1024, dbExecDirect = 2048 }
}
