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
        internal DocDef(XElement e, bool isReport)
        {
            Element = e;
            IsReport = isReport;
            Name = DatabaseFile.NameOf(e);
            Module = new Module((isReport ? "Report_" : "Form_") + Name, (string)e.Element("Module") ?? "");
        }

        internal string Name { get; private set; }
        internal XElement Element { get; private set; }
        internal bool IsReport { get; private set; }
        internal Module Module { get; private set; }
    }

    /// <summary>열린 폼/보고서의 실행 상태. Form과 Report는 이것을 그대로 보여 준다. Owner는 그 Form 또는 Report.</summary>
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
        /// <summary>이 폼/보고서에서 포커스를 가진 컨트롤.</summary>
        internal Control Focused;

        /// <summary>보기를 바꾸고 RecordSource(테이블, 쿼리 이름 또는 SELECT)의 행을 다시 읽는다.</summary>
        internal void SetView(int view)
        {
            View = view;
            rows = new List<object[]>();
            string source = (string)Def.Element.Attribute("RecordSource");
            Dao.Database db = App.CurrentDb();
            if (string.IsNullOrEmpty(source) || db == null)
                return;
            try
            {
                rows = db.Select(source, out columns);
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
            int i = Array.FindIndex(columns, c => Lookup.Same(c, field));
            value = i >= 0 && rows.Count > 0 ? rows[0][i] : null;
            return i >= 0 && rows.Count > 0;
        }

        /// <summary>활성 폼/보고서가 된다. 이벤트는 없다.</summary>
        internal void Activate()
        {
            lock (App.Sync)
                App.ActiveDoc = this;
        }
    }
}

namespace Microsoft.Office.Interop.Access
{
    using StandIn;

    public class Form
    {
        readonly OpenDoc doc;

        internal Form(OpenDoc doc) { this.doc = doc; }

        public string Name { get { return doc.Def.Name; } }
        public Application Application { get { return doc.App; } }
        public Properties Properties { get { return doc.Properties; } }
        public Controls Controls { get { return doc.Controls; } }
        public Module Module { get { return doc.Def.Module; } }
        public int CurrentView { get { return doc.View; } }
        public int RecordCount { get { return doc.RecordCount; } }
        public int CurrentRecord { get { return doc.RecordCount > 0 ? 1 : 0; } }
        public void SetFocus() { doc.Activate(); }
    }

    public class Report
    {
        readonly OpenDoc doc;

        internal Report(OpenDoc doc) { this.doc = doc; }

        public string Name { get { return doc.Def.Name; } }
        public Application Application { get { return doc.App; } }
        public Properties Properties { get { return doc.Properties; } }
        public Controls Controls { get { return doc.Controls; } }
        public Module Module { get { return doc.Def.Module; } }
        public int CurrentView { get { return doc.View; } }
        /// <summary>한 쪽에 20 레코드, 적어도 1쪽.</summary>
        public int Pages { get { return Math.Max(1, (doc.RecordCount + 19) / 20); } }
    }

    /// <summary>열린 폼. 번호 또는 이름, 열려 있지 않으면 COMException(2450).</summary>
    public class Forms : IEnumerable<Form>
    {
        readonly List<Form> items;
        internal Forms(List<Form> items) { this.items = items; }
        public Form this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2450); } }
        public IEnumerator<Form> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>열린 보고서. 번호 또는 이름, 열려 있지 않으면 COMException(2451).</summary>
    public class Reports : IEnumerable<Report>
    {
        readonly List<Report> items;
        internal Reports(List<Report> items) { this.items = items; }
        public Report this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2451); } }
        public IEnumerator<Report> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
