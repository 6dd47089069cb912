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
        /// <summary>null이면 암호 없음.</summary>
        internal string Password;
        internal List<XElement> Tables, Queries, Relations, Forms, Reports, Macros;

        /// <summary>파일이 없거나 루트가 Database인 XML이 아니면 null.</summary>
        internal static DatabaseFile Load(string path)
        {
            XElement root;
            try
            {
                using (FileStream fs = File.OpenRead(path))
                    root = XDocument.Load(fs).Root;
            }
            catch (Exception)
            {
                return null;
            }
            if (root == null || root.Name.LocalName != "Database")
                return null;

            string pw = (string)root.Attribute("Password");
            Func<string, List<XElement>> all = n => root.Elements(n).ToList();
            return new DatabaseFile
            {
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

        /// <summary>요소의 모든 특성을 (이름, 값)으로: "True"/"False" -> bool, 정수 -> Int32, 나머지 -> string.</summary>
        internal static IEnumerable<KeyValuePair<string, object>> PropertiesOf(XElement e)
        {
            return e.Attributes().Select(a =>
            {
                string s = a.Value;
                int i;
                object v = s == "True" ? true : s == "False" ? false
                    : int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i) ? (object)i : s;
                return new KeyValuePair<string, object>(a.Name.LocalName, v);
            });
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

        /// <summary>index: 이름(string) 또는 0부터의 번호. 없으면 COMException(error).</summary>
        internal static T Find<T>(List<T> items, object index, Func<T, string> name, int error)
        {
            string s = index as string;
            int i = s != null ? items.FindIndex(x => Same(name(x), s)) : Convert.ToInt32(index);
            if (i < 0 || i >= items.Count)
                throw Error(error, string.Format("'{0}' 항목을 찾을 수 없습니다.", index));
            return items[i];
        }
    }
}
