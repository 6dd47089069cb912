// Stand-in for Access's DoCmd object (Microsoft.Office.Interop.Access.DoCmd): opens and closes
// forms/reports of the stand-in database, selects them, runs SQL and macros.
using System;
using System.Linq;
using StandIn;

namespace Microsoft.Office.Interop.Access
{
    public class DoCmd
    {
        readonly Application app;

        internal DoCmd(Application app) { this.app = app; }

        /// <summary>없는 폼은 COMException(2102). 이미 열린 폼은 보기만 바뀐다.</summary>
        public void OpenForm(object FormName, AcFormView View = AcFormView.acNormal, object FilterName = null, object WhereCondition = null,
            AcFormOpenDataMode DataMode = AcFormOpenDataMode.acFormPropertySettings, AcWindowMode WindowMode = AcWindowMode.acWindowNormal, object OpenArgs = null)
        {
            // AcFormView -> AcCurrentView
            int[] views = { 1, 0, 5, 2, 3, 4, 7 };
            Open(false, FormName, (int)View >= 0 && (int)View < views.Length ? views[(int)View] : 1);
        }

        /// <summary>없는 보고서는 COMException(2103). acViewNormal(인쇄): 프린터가 없으므로 미리 보기로 열어 둔다.</summary>
        public void OpenReport(object ReportName, AcView View = AcView.acViewNormal, object FilterName = null, object WhereCondition = null,
            AcWindowMode WindowMode = AcWindowMode.acWindowNormal, object OpenArgs = null)
        {
            // AcView -> AcCurrentView
            int[] views = { 5, 0, 5, 3, 4, 6, 7 };
            Open(true, ReportName, (int)View >= 0 && (int)View < views.Length ? views[(int)View] : 5);
        }

        void Open(bool report, object name, int view)
        {
            string n = Convert.ToString(name);
            lock (app.Sync)
            {
                DocDef def = app.Defs.FirstOrDefault(d => d.IsReport == report && Lookup.Same(d.Name, n));
                if (def == null)
                    throw Lookup.Error(report ? 2103 : 2102, string.Format("'{0}' {1}이(가) 없습니다.", n, report ? "보고서" : "폼"));
                OpenDoc doc = app.OpenDocs.FirstOrDefault(d => d.Def == def);
                if (doc != null)
                    doc.SetView(view);
                else
                    app.OpenDocs.Add(doc = new OpenDoc(app, def, view));
                app.ActiveDoc = doc;
            }
        }

        OpenDoc FindOpen(AcObjectType type, string name)
        {
            return app.OpenDocs.FirstOrDefault(d => Lookup.Same(d.Def.Name, name)
                && (type == AcObjectType.acDefault || type == (d.Def.IsReport ? AcObjectType.acReport : AcObjectType.acForm)));
        }

        /// <summary>이름이 없으면 활성 폼/보고서를 닫는다. 열려 있지 않으면 아무것도 하지 않는다. 저장하지 않는다.</summary>
        public void Close(AcObjectType ObjectType = AcObjectType.acDefault, object ObjectName = null, AcCloseSave Save = AcCloseSave.acSavePrompt)
        {
            string name = ObjectName as string;
            lock (app.Sync)
            {
                OpenDoc doc = string.IsNullOrEmpty(name) ? app.ActiveDoc : FindOpen(ObjectType, name);
                if (doc == null || !app.OpenDocs.Remove(doc))
                    return;
                if (app.ActiveDoc == doc)
                    app.ActiveDoc = app.OpenDocs.LastOrDefault();
            }
        }

        /// <summary>열린 폼/보고서를 활성으로. 열려 있지 않으면 COMException(2489).</summary>
        public void SelectObject(AcObjectType ObjectType, object ObjectName)
        {
            lock (app.Sync)
            {
                OpenDoc doc = FindOpen(ObjectType, ObjectName as string);
                if (doc == null)
                    throw Lookup.Error(2489, string.Format("'{0}' 개체가 열려 있지 않습니다.", ObjectName));
                app.ActiveDoc = doc;
            }
        }

        /// <summary>실행 쿼리를 현재 데이터베이스에서 실행한다(Database.Execute와 같음).</summary>
        public void RunSQL(object SQLStatement)
        {
            app.CurrentDb().Execute(Convert.ToString(SQLStatement));
        }

        /// <summary>없는 매크로는 COMException(2485). 실행 오류는 VBA 엔진이 COMException으로 던진다.</summary>
        public void RunMacro(object MacroName)
        {
            string name = Convert.ToString(MacroName);
            string text = app.MacroText(name);
            if (text == null)
                throw Lookup.Error(2485, string.Format("'{0}' 매크로를 찾을 수 없습니다.", name));
            app.Engine.RunMacro(text);
        }
    }
}
