// Stand-in for Access controls (Microsoft.Office.Interop.Access.Controls, Control) and their
// conditional formats (FormatConditions, FormatCondition: always empty here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using StandIn;

namespace Microsoft.Office.Interop.Access
{
    public class Controls : IEnumerable<Control>
    {
        readonly List<Control> items;
        internal Controls(List<Control> items) { this.items = items; }
        public Control this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2465); } }
        public IEnumerator<Control> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Control
    {
        readonly OpenDoc doc;
        readonly XElement e;
        object value;
        bool valueSet;

        internal Control(OpenDoc doc, XElement e)
        {
            this.doc = doc;
            this.e = e;
            Name = DatabaseFile.NameOf(e);
            Properties = new Properties(DatabaseFile.PropertiesOf(e));
        }

        public string Name { get; private set; }
        public Properties Properties { get; private set; }

        /// <summary>
        /// 설정한 값, 아니면 바운드 컨트롤(ControlSource = 필드)은 디자인 보기가 아닐 때 현재 레코드의 필드 값,
        /// 없으면 null.
        /// </summary>
        public dynamic Value
        {
            get
            {
                lock (doc.App.Sync)
                {
                    if (valueSet)
                        return value;
                    object v;
                    string source = (string)e.Attribute("ControlSource");
                    return doc.View != 0 && source != null && doc.TryField(source, out v) ? v : null;
                }
            }
            set
            {
                lock (doc.App.Sync)
                {
                    // Only this Control keeps the assigned value; the current record's field is
                    // not changed, whereas in Access assigning Value to a bound control edits that
                    // field.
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
                OpenDoc active = doc.App.ActiveDoc;
                moved = active == null || active.Focused != this;
                doc.Focused = this;
                doc.App.ActiveDoc = doc;
            }
            // Only the GotFocus of the newly focused control runs, and only as an event procedure;
            // Access also fires LostFocus on the control that had focus, and it runs a macro or
            // expression set in OnGotFocus.
            if (moved && (string)e.Attribute("OnGotFocus") == "[Event Procedure]")
                doc.App.Engine.RunEvent(doc.Def.Module, Name + "_GotFocus");
        }

        #region 목록(목록 상자, 콤보 상자)

        /// <summary>"Value List": RowSource를 ';'로 나눠 ColumnCount 열씩. "Table/Query": 테이블, 쿼리 이름 또는 SELECT.</summary>
        List<object[]> Rows()
        {
            List<object[]> rows = new List<object[]>();
            string type = (string)e.Attribute("RowSourceType") ?? "Table/Query";
            string source = (string)e.Attribute("RowSource");
            if (string.IsNullOrEmpty(source))
                return rows;
            if (type == "Value List")
            {
                int columns = Math.Max(1, (int?)e.Attribute("ColumnCount") ?? 1);
                // Every ';' splits an item here, even one inside quotes, and ColumnHeads is
                // ignored; Access keeps a quoted item that contains ';' whole and counts a heading
                // row in ListCount when ColumnHeads is on.
                string[] items = source.Split(';').Select(x => x.Trim().Trim('"')).ToArray();
                for (int i = 0; i < items.Length; i += columns)
                    rows.Add(Enumerable.Range(i, columns).Select(j => j < items.Length ? items[j] : null).ToArray());
            }
            else if (type == "Table/Query" && doc.App.CurrentDb() != null)
            {
                try
                {
                    string[] names;
                    rows = doc.App.CurrentDb().Select(source, out names);
                }
                catch (COMException)
                {
                    // 잘못된 행 원본: 빈 목록
                }
            }
            return rows;
        }

        public int ListCount { get { return Rows().Count; } }

        /// <summary>Index 열(0부터), Row 행(0부터). 없으면 null.</summary>
        public dynamic Column(int Index, int Row)
        {
            List<object[]> rows = Rows();
            return Row >= 0 && Row < rows.Count && Index >= 0 && Index < rows[Row].Length ? rows[Row][Index] : null;
        }

        /// <summary>BoundColumn(1부터, 기본 1) 열의 값.</summary>
        public dynamic ItemData(int Row)
        {
            return Column(((int?)e.Attribute("BoundColumn") ?? 1) - 1, Row);
        }

        #endregion
    }

    /// <summary>조건부 서식: 대체 파일에는 없으므로 늘 비어 있다 (코드가 형식으로만 쓴다).</summary>
    public class FormatConditions : IEnumerable<FormatCondition>
    {
        internal FormatConditions() { }
        /// <summary>
        /// Always enumerates nothing, whereas Access returns the control's conditional formats
        /// here, so loops over FormatConditions never run.
        /// </summary>
        public IEnumerator<FormatCondition> GetEnumerator() { return Enumerable.Empty<FormatCondition>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class FormatCondition
    {
        internal FormatCondition() { }
        public AcFormatConditionType Type { get; }
        public AcFormatConditionOperator Operator { get; }
        public bool Enabled { get; }
        public bool FontBold { get; }
        public bool FontItalic { get; }
        public bool FontUnderline { get; }
        public int ForeColor { get; }
        public int BackColor { get; }
        public string Expression1 { get; }
        public string Expression2 { get; }
    }
}
