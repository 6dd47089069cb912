// Stand-in for DAO's Database (Microsoft.Office.Interop.Access.Dao.Database): the file's tables
// and rows live in an in-memory SQLite database (Mono.Data.Sqlite), SELECT queries become views,
// each field's ValidationRule becomes a CHECK on its column. Nothing is written back to the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Mono.Data.Sqlite;
using StandIn;

namespace Microsoft.Office.Interop.Access.Dao
{
    public class Database
    {
        readonly SqliteConnection conn = new SqliteConnection("Data Source=:memory:");
        readonly List<TableDef> tables;
        readonly List<QueryDef> queries;
        readonly List<Relation> relations;
        readonly List<string> forms, reports;
        readonly Func<IEnumerable<string>> macroNames;
        readonly HashSet<string> views = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>CHECK 제약 이름 -> { 테이블, 필드, 규칙, 유효성 검사 텍스트 }</summary>
        readonly Dictionary<string, string[]> rules = new Dictionary<string, string[]>();

        internal Database(DatabaseFile file, Func<IEnumerable<string>> macroNames)
        {
            Name = file.FileName;
            this.macroNames = macroNames;
            tables = file.Tables.Select(e => new TableDef(e)).ToList();
            queries = file.Queries.Select(e => new QueryDef(e)).ToList();
            relations = file.Relations.Select(e => new Relation(e)).ToList();
            forms = file.Forms.Select(DatabaseFile.NameOf).ToList();
            reports = file.Reports.Select(DatabaseFile.NameOf).ToList();

            conn.Open();
            try
            {
                // 파일에 이미 있는 행은 규칙을 검사하지 않는다(Access도 기존 데이터는 그대로 둔다).
                Run("PRAGMA ignore_check_constraints = ON");
                for (int i = 0; i < tables.Count; i++)
                    CreateTable(i, file.Tables[i]);
                Run("PRAGMA ignore_check_constraints = OFF");
            }
            catch (SqliteException e)
            {
                conn.Dispose();
                throw Lookup.Error(3343, "데이터베이스 형식을 인식할 수 없습니다. " + e.Message);
            }
            foreach (QueryDef q in queries)
            {
                string sql = AccessSql.ToSqlite(q.SQL ?? "").Trim().TrimEnd(';');
                if (!sql.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                    continue;
                try
                {
                    Run("CREATE VIEW [" + q.Name + "] AS " + sql);
                    views.Add(q.Name);
                }
                catch (SqliteException)
                {
                    // SQLite가 못 읽는 쿼리는 뷰 없이 둔다. 열 때 오류가 난다.
                }
            }
        }

        void Run(string sql, params object[] args)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.Add(new SqliteParameter("@p" + i, args[i]));
                cmd.ExecuteNonQuery();
            }
        }

        void CreateTable(int ti, XElement e)
        {
            TableDef td = tables[ti];
            string table = "[" + td.Name + "]";
            List<string> defs = new List<string>();
            for (int fi = 0; fi < td.Fields.Count; fi++)
            {
                Field f = td.Fields[fi];
                string def = "[" + f.Name + "] " + DaoType.DeclType(f.Type);
                string rule = f.Properties.Get("ValidationRule") as string;
                string check = string.IsNullOrEmpty(rule) ? null : AccessSql.RuleToSql(rule, f.Name);
                if (check != null)
                {
                    string name = "vr" + ti + "_" + fi;
                    def += " CONSTRAINT [" + name + "] CHECK " + check;
                    rules[name] = new[] { td.Name, f.Name, rule, f.Properties.Get("ValidationText") as string };
                }
                defs.Add(def);
            }
            Func<Index, string> cols = x => string.Join(", ", x.Fields.Select(f => "[" + f.Name + "]"));
            Index pk = td.Indexes.FirstOrDefault(x => x.Primary);
            if (pk != null)
                defs.Add("PRIMARY KEY (" + cols(pk) + ")");
            Run("CREATE TABLE " + table + " (" + string.Join(", ", defs) + ")");

            int n = 0;
            foreach (Index x in td.Indexes.Where(x => x.Unique && !x.Primary))
                Run("CREATE UNIQUE INDEX [ux" + ti + "_" + n++ + "] ON " + table + " (" + cols(x) + ")");
            // 일련 번호: 값 없이 추가된 행에 가장 큰 값 + 1
            foreach (Field f in td.Fields.Where(f => (f.Attributes & 16) != 0))
                Run(string.Format("CREATE TRIGGER [ai{0}_{1}] AFTER INSERT ON {2} WHEN NEW.[{1}] IS NULL BEGIN " +
                    "UPDATE {2} SET [{1}] = (SELECT IFNULL(MAX([{1}]), 0) + 1 FROM {2}) WHERE rowid = NEW.rowid; END", ti, f.Name, table));

            string insert = "INSERT INTO " + table + " VALUES (" + string.Join(", ", td.Fields.Select((f, i) => "@p" + i)) + ")";
            foreach (XElement row in e.Elements("Row"))
            {
                List<XElement> values = row.Elements("Value").ToList();
                Run(insert, td.Fields.Select((f, i) => i < values.Count && !values[i].IsEmpty
                    ? DaoType.ToDb(values[i].Value, f.Type) : DBNull.Value).ToArray());
            }
        }

        public string Name { get; private set; }
        public TableDefs TableDefs { get { return new TableDefs(tables); } }
        public QueryDefs QueryDefs { get { return new QueryDefs(queries); } }
        public Relations Relations { get { return new Relations(relations); } }

        /// <summary>Forms, Reports, Scripts(매크로).</summary>
        public Containers Containers
        {
            get
            {
                return new Containers(new List<Container> {
                    new Container("Forms", forms), new Container("Reports", reports), new Container("Scripts", macroNames()) });
            }
        }

        /// <summary>Name: 테이블 이름, 쿼리 이름 또는 SQL. 모든 행을 읽어 둔다.</summary>
        public Recordset OpenRecordset(string Name, object Type = null, object Options = null, object LockEdit = null)
        {
            string[] names;
            short[] types;
            List<object[]> rows = Select(Name, out names, out types);
            return new Recordset(rows, names, types);
        }

        /// <summary>실행 쿼리(SQL 또는 쿼리 이름). 실패하면 아무것도 바꾸지 않고 COMException.</summary>
        public void Execute(string Query, object Options = null)
        {
            QueryDef q = queries.FirstOrDefault(x => Lookup.Same(x.Name, Query.Trim()));
            string sql = AccessSql.ToSqlite(q != null ? q.SQL : Query).Trim();
            if (sql.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                throw Lookup.Error(3065, "선택 쿼리는 실행할 수 없습니다.");
            lock (conn)
                using (SqliteTransaction tx = conn.BeginTransaction())
                    try
                    {
                        Run(sql);
                        tx.Commit();
                    }
                    catch (SqliteException e)
                    {
                        tx.Rollback();
                        throw Translate(e);
                    }
        }

        /// <summary>source(테이블/쿼리 이름 또는 SQL)의 모든 행. 값은 DAO 형식의 .NET 값(Null은 DBNull).</summary>
        internal List<object[]> Select(string source, out string[] names, out short[] types)
        {
            string s = source.Trim(), bare = s.Trim('[', ']');
            QueryDef q = queries.FirstOrDefault(x => Lookup.Same(x.Name, bare));
            string sql = tables.Any(x => Lookup.Same(x.Name, bare)) || views.Contains(bare) ? "SELECT * FROM [" + bare + "]"
                : AccessSql.ToSqlite(q != null ? q.SQL : s);
            List<object[]> rows = new List<object[]>();
            lock (conn)
                try
                {
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        using (SqliteDataReader r = cmd.ExecuteReader())
                        {
                            names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                            types = Enumerable.Range(0, r.FieldCount).Select(i => DaoType.FromDeclType(r.GetDataTypeName(i))).ToArray();
                            while (r.Read())
                            {
                                object[] row = new object[r.FieldCount];
                                r.GetValues(row);
                                rows.Add(row);
                            }
                        }
                    }
                }
                catch (SqliteException e)
                {
                    throw Translate(e);
                }
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] == 0)
                    types[i] = DaoType.Guess(rows.Select(x => x[i]).FirstOrDefault(v => !(v is DBNull)));
                foreach (object[] row in rows)
                    row[i] = DaoType.ToNet(row[i], types[i]);
            }
            return rows;
        }

        COMException Translate(SqliteException e)
        {
            string msg = e.Message.Replace("\r", "").Split('\n').Last();
            const string check = "CHECK constraint failed: ";
            string[] rule;
            if (msg.StartsWith(check) && rules.TryGetValue(msg.Substring(check.Length).Trim(), out rule))
                return Lookup.Error(3317, !string.IsNullOrEmpty(rule[3]) ? rule[3] : string.Format(
                    "하나 이상의 값이 {0}.{1}에 설정된 유효성 검사 규칙 '{2}'에 맞지 않습니다. 이 필드의 식에 맞는 값을 입력하십시오.", rule[0], rule[1], rule[2]));
            if (msg.Contains("UNIQUE constraint"))
                return Lookup.Error(3022, "인덱스, 기본 키 또는 관계에서 중복된 값이 만들어지므로 변경하지 못했습니다. (" + msg + ")");
            return new COMException(msg);
        }

        internal void Close()
        {
            lock (conn)
                conn.Dispose();
        }
    }
}

namespace StandIn
{
    /// <summary>
    /// DAO 형식 코드와 SQLite 값 사이의 변환. 열의 선언 형식 "XDAO{형식}_{친화성}"에서 SQLite는 친화성을,
    /// 읽을 때는 형식 코드를 얻는다(Mono.Data.Sqlite가 아는 형식 이름이 아니므로 저장값 그대로 읽힌다).
    /// </summary>
    internal static class DaoType
    {
        static bool IsInteger(short t) { return t == 1 || t == 2 || t == 3 || t == 4 || t == 16; }
        static bool IsReal(short t) { return t == 5 || t == 6 || t == 7 || t == 20; }

        internal static string DeclType(short t)
        {
            return "XDAO" + t + (IsInteger(t) ? "_INTEGER" : IsReal(t) ? "_REAL" : t == 11 ? "_BLOB" : "_TEXT COLLATE NOCASE");
        }

        internal static short FromDeclType(string decl)
        {
            short t;
            return decl != null && decl.StartsWith("XDAO") && short.TryParse(decl.Substring(4).Split('_')[0], out t) ? t : (short)0;
        }

        internal static short Guess(object v)
        {
            return (short)(v is long ? 4 : v is double ? 7 : v is byte[] ? 11 : 10);
        }

        internal static int DefaultSize(short t)
        {
            int[] sizes = { 0, 1, 1, 2, 4, 8, 4, 8, 8, 0, 255, 0, 0, 0, 0, 16, 8, 0, 0, 0, 16 };
            return t >= 0 && t < sizes.Length ? sizes[t] : 0;
        }

        /// <summary>파일의 텍스트 값 -> SQLite 값. 읽을 수 없으면 텍스트 그대로.</summary>
        internal static object ToDb(string text, short t)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            try
            {
                if (t == 1) return new[] { "true", "yes", "-1", "1" }.Contains(text.Trim().ToLowerInvariant()) ? -1L : 0L;
                if (IsInteger(t)) return long.Parse(text, ci);
                if (IsReal(t)) return double.Parse(text, ci);
                if (t == 8) return AccessSql.DateText(DateTime.Parse(text, ci));
                if (t == 11) return Convert.FromBase64String(text);
            }
            catch (FormatException) { }
            catch (OverflowException) { }
            return text;
        }

        /// <summary>SQLite 값 -> DAO 형식의 .NET 값(Null은 DBNull). 바꿀 수 없으면 그대로.</summary>
        internal static object ToNet(object v, short t)
        {
            if (v == null || v is DBNull)
                return DBNull.Value;
            CultureInfo ci = CultureInfo.InvariantCulture;
            try
            {
                switch (t)
                {
                    case 1: return Convert.ToDouble(v, ci) != 0;
                    case 2: return Convert.ToByte(v, ci);
                    case 3: return Convert.ToInt16(v, ci);
                    case 4: return Convert.ToInt32(v, ci);
                    case 5: case 20: return Convert.ToDecimal(v, ci);
                    case 6: return Convert.ToSingle(v, ci);
                    case 7: return Convert.ToDouble(v, ci);
                    case 8: return v is string ? DateTime.Parse((string)v, ci) : DateTime.FromOADate(Convert.ToDouble(v, ci));
                    case 11: return v;
                    case 16: return Convert.ToInt64(v, ci);
                    default: return Convert.ToString(v, ci);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return v;
            }
        }
    }
}
