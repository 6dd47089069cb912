// Stand-in for Access forms and reports (Microsoft.Office.Interop.Access.Form, Report, and the
// Forms/Reports collections of open ones). A form/report is defined by a <Form>/<Report> element
// of the stand-in database file; opening it makes a fresh run-time object in the requested view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Interop.Access;
using Dao = Microsoft.Office.Interop.Access.Dao;

namespace StandIn
{
    /// <summary>파일의 폼/보고서 하나. 모듈은 열고 닫아도 같은 것을 쓴다.</summary>
    internal class DocDef
    {
        Module module;

        internal DocDef(XElement e, bool isReport)
        {
            Element = e;
            IsReport = isReport;
            Name = DatabaseFile.NameOf(e);
        }

        internal string Name { get; private set; }
        internal XElement Element { get; private set; }
        internal bool IsReport { get; private set; }

        internal Module Module
        {
            get
            {
                lock (this)
                    return module ?? (module = new Module((IsReport ? "Report_" : "Form_") + Name, (string)Element.Element("Module") ?? ""));
            }
        }
    }

    /// <summary>열린 폼/보고서의 실행 상태. Owner는 그 Form 또는 Report.</summary>
    internal class OpenDoc
    {
        List<object[]> rows = new List<object[]>();
        string[] columns = new string[0];

        internal OpenDoc(Application app, DocDef def, int view)
        {
            App = app;
            Def = def;
            Properties = new Properties(DatabaseFile.PropertiesOf(def.Element));
            Controls = new Controls(def.Element.Elements("Control").Select(c => new Control(this, c)).ToList());
            Owner = def.IsReport ? (object)new Report(this) : new Form(this);
            SetView(view);
        }

        internal Application App { get; private set; }
        internal DocDef Def { get; private set; }
        internal object Owner { get; private set; }
        internal Properties Properties { get; private set; }
        internal Controls Controls { get; private set; }
        /// <summary>AcCurrentView: 0 디자인, 1 폼, 2 데이터시트, 3 피벗 테이블, 4 피벗 차트, 5 미리 보기, 6 보고서, 7 레이아웃</summary>
        internal int View { get; private set; }
        internal bool Closed;
        /// <summary>이 폼/보고서에서 포커스를 가진 컨트롤.</summary>
        internal Control Focused;

        /// <summary>보기를 바꾸고 RecordSource(테이블, 쿼리 이름 또는 SELECT)의 행을 다시 읽는다.</summary>
        internal void SetView(int view)
        {
            View = view;
            rows = new List<object[]>();
            string source = Properties.Get("RecordSource") as string;
            Dao.Database db = App.CurrentDb();
            if (string.IsNullOrEmpty(source) || db == null)
                return;
            try
            {
                short[] types;
                rows = db.Select(source, out columns, out types);
            }
            catch (COMException)
            {
                // 잘못된 레코드 원본: 레코드 없음
            }
        }

        internal int RecordCount { get { return rows.Count; } }

        /// <summary>현재(첫) 레코드의 필드 값. 레코드나 필드가 없으면 false.</summary>
        internal bool TryField(string field, out object value)
        {
            value = null;
            string name = field.Trim().Trim('[', ']');
            int i = Array.FindIndex(columns, c => Lookup.Same(c, name));
            if (i < 0 && name.Contains("."))
                i = Array.FindIndex(columns, c => Lookup.Same(c, name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']')));
            if (i < 0 || rows.Count == 0)
                return false;
            value = rows[0][i];
            return true;
        }
    }
}

namespace Microsoft.Office.Interop.Access
{
    using StandIn;

    public class Form
    {
        internal Form(OpenDoc doc) { Doc = doc; }

        internal OpenDoc Doc { get; private set; }
        public string Name { get { return Doc.Def.Name; } }
        public Application Application { get { return Doc.App; } }
        public Properties Properties { get { return Doc.Properties; } }
        public Controls Controls { get { return Doc.Controls; } }
        public Module Module { get { return Doc.Def.Module; } }
        public int CurrentView { get { return Doc.View; } }
        public int RecordCount { get { return Doc.RecordCount; } }
        public int CurrentRecord { get { return Doc.RecordCount > 0 ? 1 : 0; } }

        /// <summary>활성 폼이 된다. 이벤트는 없다.</summary>
        public void SetFocus()
        {
            lock (Doc.App.Sync)
                Doc.App.ActiveDoc = Doc;
        }
    }

    public class Report
    {
        internal Report(OpenDoc doc) { Doc = doc; }

        internal OpenDoc Doc { get; private set; }
        public string Name { get { return Doc.Def.Name; } }
        public Application Application { get { return Doc.App; } }
        public Properties Properties { get { return Doc.Properties; } }
        public Controls Controls { get { return Doc.Controls; } }
        public Module Module { get { return Doc.Def.Module; } }
        public int CurrentView { get { return Doc.View; } }
        public int RecordCount { get { return Doc.RecordCount; } }
        public int CurrentRecord { get { return Doc.RecordCount > 0 ? 1 : 0; } }
        /// <summary>한 쪽에 20 레코드, 적어도 1쪽.</summary>
        public int Pages { get { return Math.Max(1, (Doc.RecordCount + 19) / 20); } }

        public void SetFocus()
        {
            lock (Doc.App.Sync)
                Doc.App.ActiveDoc = Doc;
        }
    }

    /// <summary>열린 폼. 번호 또는 이름, 열려 있지 않으면 COMException(2450).</summary>
    public class Forms : IEnumerable<Form>
    {
        readonly List<Form> items;
        internal Forms(List<Form> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Form this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2450, "열린 폼"); } }
        public IEnumerator<Form> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>열린 보고서. 번호 또는 이름, 열려 있지 않으면 COMException(2451).</summary>
    public class Reports : IEnumerable<Report>
    {
        readonly List<Report> items;
        internal Reports(List<Report> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public Report this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2451, "열린 보고서"); } }
        public IEnumerator<Report> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
