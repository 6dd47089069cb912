// Stand-in for DAO's Database (Microsoft.Office.Interop.Access.Dao.Database): the file's tables
// and rows live in an in-memory SQLite database (Mono.Data.Sqlite), each field's ValidationRule
// becomes a CHECK on its column. Nothing is written back to the file.
using System;
using System.Collections.Generic;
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
        readonly Func<IEnumerable<string>> macroNames;

        internal Database(DatabaseFile file, Func<IEnumerable<string>> macroNames)
        {
            this.macroNames = macroNames;
            tables = file.Tables.Select(e => new TableDef(e)).ToList();
            queries = file.Queries.Select(e => new QueryDef(e)).ToList();
            // Relations are only listed: no foreign keys are created, so a row that breaks an
            // enforced relationship is accepted here, whereas Access rejects it.
            relations = file.Relations.Select(e => new Relation(e)).ToList();

            conn.Open();
            // 파일에 이미 있는 행은 규칙을 검사하지 않는다(Access도 기존 데이터는 그대로 둔다).
            Run("PRAGMA ignore_check_constraints = ON");
            for (int i = 0; i < tables.Count; i++)
                CreateTable(tables[i], file.Tables[i]);
            Run("PRAGMA ignore_check_constraints = OFF");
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

        /// <summary>DAO 형식 -> 열 형식: 정수(Yes/No, 바이트, 정수, Long, 큰 번호), 실수(통화, Single, Double, 10진수), 나머지 텍스트.</summary>
        void CreateTable(TableDef td, XElement e)
        {
            List<string> defs = new List<string>();
            foreach (var f in td.Fields.Zip(e.Elements("Field"), (f, x) => new { f.Name, f.Type, Rule = (string)x.Attribute("ValidationRule") }))
            {
                short t = f.Type;
                string def = "[" + f.Name + "] " + (t == 1 || t == 2 || t == 3 || t == 4 || t == 16 ? "INTEGER"
                    : t == 5 || t == 6 || t == 7 || t == 20 ? "REAL" : "TEXT COLLATE NOCASE");
                string check = string.IsNullOrEmpty(f.Rule) ? null : AccessSql.RuleToSql(f.Rule, f.Name);
                defs.Add(check == null ? def : def + " CHECK " + check);
            }
            Index pk = td.Indexes.FirstOrDefault(x => x.Primary);
            if (pk != null)
                defs.Add("PRIMARY KEY (" + string.Join(", ", pk.Fields.Select(f => "[" + f.Name + "]")) + ")");
            Run("CREATE TABLE [" + td.Name + "] (" + string.Join(", ", defs) + ")");

            // 값은 파일에 적힌 그대로 넣는다. 숫자는 열 형식에 따라 SQLite가 숫자로 바꾼다.
            string insert = "INSERT INTO [" + td.Name + "] VALUES (" + string.Join(", ", td.Fields.Select((f, i) => "@p" + i)) + ")";
            foreach (XElement row in e.Elements("Row"))
            {
                List<XElement> values = row.Elements("Value").ToList();
                Run(insert, td.Fields.Select((f, i) => i < values.Count && !values[i].IsEmpty ? (object)values[i].Value : DBNull.Value).ToArray());
            }
        }

        public TableDefs TableDefs { get { return new TableDefs(tables); } }
        public QueryDefs QueryDefs { get { return new QueryDefs(queries); } }
        public Relations Relations { get { return new Relations(relations); } }

        /// <summary>Scripts(매크로).</summary>
        public Containers Containers
        {
            // Only a Scripts container exists; DAO also has Tables, Forms, Reports, Modules and
            // other containers, and asking for them here throws COMException 3265.
            get { return new Containers(new List<Container> { new Container("Scripts", macroNames()) }); }
        }

        /// <summary>Name: 테이블 이름, 쿼리 이름 또는 SQL. 모든 행을 읽어 둔다.</summary>
        public Recordset OpenRecordset(string Name, object Type = null, object Options = null)
        {
            string[] names;
            // Type and Options are ignored, and the SQL goes unchanged to SQLite, so syntax that
            // only Access accepts fails with a COMException instead of running as it would in DAO.
            List<object[]> rows = Select(Name, out names);
            return new Recordset(rows, names);
        }

        /// <summary>실행 쿼리(SQL). 규칙에 어긋나면 아무것도 바꾸지 않고 COMException(3317).</summary>
        public void Execute(string Query, object Options = null)
        {
            lock (conn)
                try
                {
                    // Options is ignored: a failing statement always throws, whereas DAO without
                    // dbFailOnError reports no error.
                    Run(Query);
                }
                catch (SqliteException e)
                {
                    throw Translate(e);
                }
        }

        /// <summary>source(테이블/쿼리 이름 또는 SQL)의 모든 행. 값은 SQLite의 값(Null은 DBNull).</summary>
        internal List<object[]> Select(string source, out string[] names)
        {
            QueryDef q = queries.FirstOrDefault(x => Lookup.Same(x.Name, source));
            string sql = tables.Any(x => Lookup.Same(x.Name, source)) ? "SELECT * FROM [" + source + "]" : q != null ? q.SQL : source;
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
            return rows;
        }

        static COMException Translate(SqliteException e)
        {
            return e.Message.Contains("CHECK constraint failed")
                ? Lookup.Error(3317, "하나 이상의 값이 이 필드에 설정된 유효성 검사 규칙에 맞지 않습니다.")
                : new COMException(e.Message);
        }

        internal void Close()
        {
            lock (conn)
                conn.Dispose();
        }
    }
}
