// Stand-in for the Access automation object (Microsoft.Office.Interop.Access.Application and
// _Application) with CurrentProject/AllObjects/AccessObject and Screen. One Application is one
// Access "process": a main window (hWndAccessApp) and a hidden VBE window on the stand-in desktop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Access.Dao;
using Microsoft.Vbe.Interop;
using StandIn;

namespace Microsoft.Office.Interop.Access
{
    /// <summary>추상 클래스: C#은 Application 클래스에 Application 멤버를 둘 수 없으므로 여기서 물려준다.</summary>
    public abstract class _Application
    {
        public abstract void OpenCurrentDatabase(string filepath, bool Exclusive = false, string bstrPassword = "");
        public abstract void Quit(AcQuitOption Option = AcQuitOption.acQuitSaveAll);
        public Application Application { get { return (Application)this; } }
    }

    /// <summary>VBA 엔진이 다른 스레드에서도 부르므로 공유 상태는 Sync로 잠근다.</summary>
    public class Application : _Application
    {
        internal readonly object Sync = new object();
        readonly IntPtr main;
        readonly VBE vbe;
        Database db;
        internal readonly List<DocDef> Defs = new List<DocDef>();
        /// <summary>열린 폼과 보고서, 연 순서.</summary>
        internal readonly List<OpenDoc> OpenDocs = new List<OpenDoc>();
        /// <summary>Screen의 활성 폼/보고서.</summary>
        internal OpenDoc ActiveDoc;
        /// <summary>매크로 이름 -> 본문.</summary>
        readonly Dictionary<string, string> macros = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Application()
        {
            int process = StandIn.Desktop.NewProcess();
            main = StandIn.Desktop.CreateWindow(process, "OMain", "Microsoft Access", IntPtr.Zero, false);
            vbe = new VBE(process, main);
            Engine = new VbaEngine(this);
            DoCmd = new DoCmd(this);
            Screen = new Screen(this);
        }

        internal VbaEngine Engine { get; private set; }

        /// <summary>
        /// This stub returns a fixed value regardless of any installed Access, whereas the real
        /// property reports the running application's version.
        /// </summary>
        public string Version { get { return "15.0"; } }

        public bool Visible
        {
            get { return StandIn.Desktop.IsVisible(main); }
            set { StandIn.Desktop.SetVisible(main, value); }
        }

        public MsoAutomationSecurity AutomationSecurity { get; set; }

        /// <summary>대체 데이터베이스가 아니면 COMException(3343), 암호가 틀리면 3031.</summary>
        public override void OpenCurrentDatabase(string filepath, bool Exclusive = false, string bstrPassword = "")
        {
            // Exclusive is ignored in this stub, whereas Access opens the database exclusively
            // when it is true.
            DatabaseFile f = DatabaseFile.Load(filepath);
            if (f == null)
                throw Lookup.Error(3343, "'" + filepath + "'은(는) 인식할 수 없는 데이터베이스 형식입니다.");
            if (!f.Accepts(bstrPassword ?? ""))
                throw Lookup.Error(3031, "암호가 올바르지 않습니다.");
            lock (Sync)
            {
                db = new Database(f, () => { lock (Sync) return macros.Keys.ToList(); });
                Defs.AddRange(f.Forms.Select(e => new DocDef(e, false)));
                Defs.AddRange(f.Reports.Select(e => new DocDef(e, true)));
                foreach (XElement m in f.Macros)
                    macros[DatabaseFile.NameOf(m)] = m.Value;
            }
            vbe.SetFileName(filepath.Substring(filepath.LastIndexOfAny(new[] { '/', '\\' }) + 1));
        }

        public void CloseCurrentDatabase()
        {
            lock (Sync)
            {
                OpenDocs.Clear();
                ActiveDoc = null;
                Defs.Clear();
                macros.Clear();
                if (db != null)
                    db.Close();
                db = null;
            }
        }

        public Database CurrentDb()
        {
            lock (Sync)
                return db;
        }

        public CurrentProject CurrentProject
        {
            get
            {
                lock (Sync)
                    return new CurrentProject(Defs.Where(d => !d.IsReport).Select(d => d.Name).ToList(),
                        Defs.Where(d => d.IsReport).Select(d => d.Name).ToList());
            }
        }

        /// <summary>없으면 null.</summary>
        internal string MacroText(string name)
        {
            string text;
            lock (Sync)
                return macros.TryGetValue(name, out text) ? text : null;
        }

        /// <summary>acMacro만: 파일 내용(UTF-8, BOM 가능)이 ObjectName 매크로가 된다.</summary>
        public void LoadFromText(AcObjectType ObjectType, string ObjectName, string FileName)
        {
            // Only macros are accepted here, whereas Access also loads forms, reports, modules and
            // queries from text.
            if (ObjectType != AcObjectType.acMacro)
                throw Lookup.Error(2486, "이 개체 형식은 텍스트에서 불러올 수 없습니다.");
            string text = File.ReadAllText(FileName, Encoding.UTF8);
            lock (Sync)
                macros[ObjectName] = text;
        }

        public DoCmd DoCmd { get; private set; }
        public Screen Screen { get; private set; }
        public VBE VBE { get { return vbe; } }

        public Forms Forms
        {
            get
            {
                lock (Sync)
                    return new Forms(OpenDocs.Select(d => d.Owner).OfType<Form>().ToList());
            }
        }

        public Reports Reports
        {
            get
            {
                lock (Sync)
                    return new Reports(OpenDocs.Select(d => d.Owner).OfType<Report>().ToList());
            }
        }

        public int hWndAccessApp()
        {
            return main.ToInt32();
        }

        public dynamic Run(string Procedure)
        {
            return Engine.Run(Procedure);
        }

        /// <summary>앞의 '='는 VBA 엔진이 무시한다.</summary>
        public dynamic Eval(string StringExpr)
        {
            return Engine.Eval(StringExpr);
        }

        /// <summary>데이터베이스를 닫고 이 Access의 창을 모두 없앤다.</summary>
        public override void Quit(AcQuitOption Option = AcQuitOption.acQuitSaveAll)
        {
            // Option is ignored here and nothing is saved, whereas Access with acQuitSaveAll saves
            // changed objects before quitting.
            CloseCurrentDatabase();
            new WeldeniaCustom.Window(main, null).Kill();
        }
    }

    public class CurrentProject
    {
        internal CurrentProject(List<string> forms, List<string> reports)
        {
            AllForms = new AllObjects(forms);
            AllReports = new AllObjects(reports);
        }

        public AllObjects AllForms { get; private set; }
        public AllObjects AllReports { get; private set; }
    }

    public class AllObjects : IEnumerable<AccessObject>
    {
        readonly List<AccessObject> items;

        internal AllObjects(IEnumerable<string> names)
        {
            items = names.Select(n => new AccessObject(n)).ToList();
        }

        public int Count { get { return items.Count; } }
        public IEnumerator<AccessObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class AccessObject
    {
        internal AccessObject(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>활성 폼/보고서에서 포커스를 가진 컨트롤.</summary>
    public class Screen
    {
        readonly Application app;

        internal Screen(Application app) { this.app = app; }

        public Control ActiveControl
        {
            get
            {
                lock (app.Sync)
                {
                    if (app.ActiveDoc == null || app.ActiveDoc.Focused == null)
                        throw Lookup.Error(2474, "활성 컨트롤이 없습니다.");
                    return app.ActiveDoc.Focused;
                }
            }
        }
    }
}
