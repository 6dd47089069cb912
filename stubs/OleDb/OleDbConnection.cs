// Stand-in for the ACE OLE DB provider (System.Data.OleDb.OleDbConnection, OleDbException; Mono's
// own throws NotImplementedException): Open() only checks that "Data Source" is a stand-in
// database file and that "Jet OLEDB:Database Password" opens it.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using StandIn;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        readonly string connectionString;

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// 파일이 없거나 대체 데이터베이스가 아니면 0x80004005, 암호가 있는 파일에 암호가 없거나 다르면
        /// 0x80040E4D. 암호가 없는 파일은 어떤 암호로도 열린다.
        /// </summary>
        public void Open()
        {
            Dictionary<string, string> keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0)
                    keys[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            string source, password;
            keys.TryGetValue("Data Source", out source);
            keys.TryGetValue("Jet OLEDB:Database Password", out password);
            DatabaseFile file = source == null ? null : DatabaseFile.Load(source);
            if (file == null)
                throw new OleDbException("인식할 수 없는 데이터베이스 형식입니다: '" + source + "'", unchecked((int)0x80004005));
            if (!file.Accepts(password ?? ""))
                throw new OleDbException("암호가 올바르지 않습니다.", unchecked((int)0x80040E4D));
        }

        public void Close() { }
    }

    public class OleDbException : ExternalException
    {
        internal OleDbException(string message, int hresult) : base(message, hresult) { }
    }
}
