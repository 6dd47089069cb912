// Stand-in for Access controls (Microsoft.Office.Interop.Access.Controls, Control) and their
// conditional formats (FormatConditions, FormatCondition: always empty here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using StandIn;

namespace Microsoft.Office.Interop.Access
{
    public class Controls : IEnumerable<Control>
    {
        readonly List<Control> items;
        internal Controls(List<Control> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Control this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2465, "컨트롤"); } }
        public IEnumerator<Control> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Control
    {
        readonly OpenDoc doc;
        object value;
        bool valueSet;

        internal Control(OpenDoc doc, XElement e)
        {
            this.doc = doc;
            Name = DatabaseFile.NameOf(e);
            Properties = new Properties(DatabaseFile.PropertiesOf(e));
        }

        public string Name { get; private set; }
        public Properties Properties { get; private set; }
        /// <summary>Form 또는 Report.</summary>
        public object Parent { get { return doc.Owner; } }
        public FormatConditions FormatConditions { get { return new FormatConditions(); } }

        /// <summary>
        /// 설정한 값, 아니면 바운드 컨트롤(ControlSource = 필드)은 디자인 보기가 아닐 때 현재 레코드의 필드 값,
        /// 아니면 DefaultValue, 없으면 null.
        /// </summary>
        public dynamic Value
        {
            get
            {
                lock (doc.App.Sync)
                {
                    if (valueSet)
                        return value;
                    string source = Properties.Get("ControlSource") as string;
                    object v;
                    if (doc.View != 0 && !string.IsNullOrEmpty(source) && !source.StartsWith("=") && doc.TryField(source, out v))
                        return v;
                    v = Properties.Get("DefaultValue");
                    string s = v as string;
                    if (s != null && s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
                        return s.Substring(1, s.Length - 2).Replace("\"\"", "\"");
                    return v;
                }
            }
            set
            {
                lock (doc.App.Sync)
                {
                    this.value = value;
                    valueSet = true;
                }
            }
        }

        /// <summary>
        /// Screen.ActiveControl이 된다. 포커스가 옮겨 왔고 OnGotFocus가 "[Event Procedure]"이면
        /// 폼 모듈의 &lt;이름&gt;_GotFocus를 실행한다.
        /// </summary>
        public void SetFocus()
        {
            bool moved;
            lock (doc.App.Sync)
            {
                if (doc.Closed)
                    throw Lookup.Error(2110, string.Format("포커스를 '{0}' 컨트롤로 옮길 수 없습니다.", Name));
                OpenDoc active = doc.App.ActiveDoc;
                moved = active == null || active.Focused != this;
                doc.Focused = this;
                doc.App.ActiveDoc = doc;
            }
            if (moved && Lookup.Same(Properties.Get("OnGotFocus") as string, "[Event Procedure]"))
                doc.App.Engine.RunEvent(doc.Def.Module, Name + "_GotFocus");
        }

        #region 목록(목록 상자, 콤보 상자)

        /// <summary>"Value List": RowSource를 ';'로 나눠 ColumnCount 열씩. "Table/Query": 테이블, 쿼리 이름 또는 SELECT.</summary>
        List<object[]> Rows()
        {
            List<object[]> rows = new List<object[]>();
            string type = Properties.Get("RowSourceType") as string ?? "Table/Query";
            string source = Properties.Get("RowSource") as string;
            if (string.IsNullOrEmpty(source))
                return rows;
            if (Lookup.Same(type, "Value List"))
            {
                int columns = Math.Max(1, Convert.ToInt32(Properties.Get("ColumnCount") ?? 1, CultureInfo.InvariantCulture));
                List<string> items = SplitValueList(source);
                for (int i = 0; i < items.Count; i += columns)
                    rows.Add(Enumerable.Range(i, columns).Select(j => j < items.Count ? (object)items[j] : null).ToArray());
            }
            else if (Lookup.Same(type, "Table/Query") && doc.App.CurrentDb() != null)
            {
                try
                {
                    string[] names;
                    short[] types;
                    rows = doc.App.CurrentDb().Select(source, out names, out types);
                }
                catch (COMException)
                {
                    // 잘못된 행 원본: 빈 목록
                }
            }
            return rows;
        }

        /// <summary>a;"b;c";d -> a, b;c, d (따옴표 밖의 ';'로 나눈다)</summary>
        static List<string> SplitValueList(string s)
        {
            return Regex.Split(s.Trim().TrimEnd(';'), ";(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(x => x.Trim())
                .Select(x => x.Length >= 2 && (x[0] == '"' || x[0] == '\'') && x[x.Length - 1] == x[0] ? x.Substring(1, x.Length - 2) : x).ToList();
        }

        public int ListCount { get { return Rows().Count; } }

        /// <summary>Index 열(0부터), Row 행(0부터). 없으면 null.</summary>
        public dynamic Column(int Index, int Row)
        {
            List<object[]> rows = Rows();
            return Row >= 0 && Row < rows.Count && Index >= 0 && Index < rows[Row].Length ? rows[Row][Index] : null;
        }

        /// <summary>BoundColumn(1부터, 기본 1) 열의 값. BoundColumn 0이면 행 번호.</summary>
        public dynamic ItemData(int Row)
        {
            int bound = Convert.ToInt32(Properties.Get("BoundColumn") ?? 1, CultureInfo.InvariantCulture);
            return bound == 0 ? (object)Row : Column(bound - 1, Row);
        }

        #endregion
    }

    /// <summary>조건부 서식: 대체 파일에는 없으므로 늘 비어 있다.</summary>
    public class FormatConditions : IEnumerable<FormatCondition>
    {
        readonly List<FormatCondition> items = new List<FormatCondition>();
        internal FormatConditions() { }
        public int Count { get { return items.Count; } }
        public IEnumerator<FormatCondition> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class FormatCondition
    {
        internal FormatCondition() { }
        public AcFormatConditionType Type { get; set; }
        public AcFormatConditionOperator Operator { get; set; }
        public bool Enabled { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public bool FontUnderline { get; set; }
        public int ForeColor { get; set; }
        public int BackColor { get; set; }
        public string Expression1 { get; set; }
        public string Expression2 { get; set; }
    }
}
