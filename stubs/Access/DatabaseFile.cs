// Stand-in for the Access database file (.accdb/.mdb): reads the XML file described in
// stubs/README.md. Shared by the stand-in Access, DAO and the OLE DB provider. Nothing is ever
// written back to the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace StandIn
{
    /// <summary>대체 데이터베이스 파일(XML)의 내용.</summary>
    internal class DatabaseFile
    {
        internal string FileName;
        /// <summary>null이면 암호 없음.</summary>
        internal string Password;
        internal List<XElement> Tables, Queries, Relations, Forms, Reports, Macros;

        /// <summary>파일이 없거나 루트가 Database인 XML이 아니면 null.</summary>
        internal static DatabaseFile Load(string path)
        {
            XDocument doc;
            try
            {
                using (FileStream fs = File.OpenRead(path))
                    doc = XDocument.Load(fs);
            }
            catch (Exception)
            {
                return null;
            }
            XElement root = doc.Root;
            if (root == null || root.Name.LocalName != "Database")
                return null;

            string pw = (string)root.Attribute("Password");
            Func<string, List<XElement>> all = n => root.Elements(n).ToList();
            return new DatabaseFile
            {
                FileName = path,
                Password = string.IsNullOrEmpty(pw) ? null : pw,
                Tables = all("Table"), Queries = all("Query"), Relations = all("Relation"),
                Forms = all("Form"), Reports = all("Report"), Macros = all("Macro"),
            };
        }

        /// <summary>암호가 없는 파일은 어떤 암호로도 열린다.</summary>
        internal bool Accepts(string password)
        {
            return Password == null || Password == password;
        }

        /// <summary>"True"/"False" -> bool, 정수 -> Int32, 나머지 -> string.</summary>
        internal static object ParseValue(string s)
        {
            if (s == "True") return true;
            if (s == "False") return false;
            int i;
            if (s.Length > 0 && s.TrimStart('-').All(char.IsDigit)
                && int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                return i;
            return s;
        }

        /// <summary>요소의 모든 특성을 (이름, 값) 목록으로.</summary>
        internal static List<KeyValuePair<string, object>> PropertiesOf(XElement e)
        {
            return e.Attributes().Select(a => new KeyValuePair<string, object>(a.Name.LocalName, ParseValue(a.Value))).ToList();
        }

        internal static string NameOf(XElement e)
        {
            return (string)e.Attribute("Name") ?? "";
        }
    }

    internal static class Lookup
    {
        /// <summary>Access 이름은 대소문자를 구분하지 않는다.</summary>
        internal static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Access/DAO 오류 번호를 HRESULT(0x800A0000 | 번호)로 가진 COMException.</summary>
        internal static COMException Error(int number, string message)
        {
            return new COMException(message, unchecked((int)0x800A0000) | number);
        }

        /// <summary>index: 이름(string) 또는 0부터의 번호.</summary>
        internal static T Find<T>(IList<T> items, object index, Func<T, string> name, int error, string what)
        {
            string s = index as string;
            if (s != null)
            {
                foreach (T item in items)
                    if (Same(name(item), s))
                        return item;
                throw Error(error, string.Format("{0} '{1}'을(를) 찾을 수 없습니다.", what, s));
            }
            int i;
            try { i = Convert.ToInt32(index, CultureInfo.InvariantCulture); }
            catch (Exception) { throw Error(error, what + " 인덱스가 잘못되었습니다."); }
            if (i < 0 || i >= items.Count)
                throw Error(error, string.Format("{0} 번호 {1}이(가) 범위를 벗어났습니다.", what, i));
            return items[i];
        }
    }
}
