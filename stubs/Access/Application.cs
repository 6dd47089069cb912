// Stand-in for the Access automation object (Microsoft.Office.Interop.Access.Application and
// _Application) with CurrentProject/AllObjects/AccessObject and Screen. One Application is one
// Access "process": a main window (hWndAccessApp) and a hidden VBE window on the stand-in desktop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
        DatabaseFile file;
        Database db;
        internal readonly List<DocDef> Defs = new List<DocDef>();
        /// <summary>열린 폼과 보고서, 연 순서.</summary>
        internal readonly List<OpenDoc> OpenDocs = new List<OpenDoc>();
        /// <summary>Screen의 활성 폼/보고서.</summary>
        internal OpenDoc ActiveDoc;
        readonly List<KeyValuePair<string, string>> macros = new List<KeyValuePair<string, string>>();

        public Application()
        {
            int process = StandIn.Desktop.NewProcess();
            main = StandIn.Desktop.CreateWindow(process, "OMain", "Microsoft Access", IntPtr.Zero, false);
            vbe = new VBE(process, main);
            Engine = new VbaEngine(this);
            DoCmd = new DoCmd(this);
            Screen = new Screen(this);
            AutomationSecurity = MsoAutomationSecurity.msoAutomationSecurityLow;
        }

        internal VbaEngine Engine { get; private set; }

        public string Version { get { return "15.0"; } }

        public bool Visible
        {
            get { return StandIn.Desktop.IsVisible(main); }
            set { StandIn.Desktop.SetVisible(main, value); }
        }

        public MsoAutomationSecurity AutomationSecurity { get; set; }

        public override void OpenCurrentDatabase(string filepath, bool Exclusive = false, string bstrPassword = "")
        {
            lock (Sync)
            {
                if (file != null)
                    throw Lookup.Error(7867, "이미 데이터베이스가 열려 있습니다.");
                DatabaseFile f = DatabaseFile.Load(filepath);
                if (f == null)
                    throw File.Exists(filepath)
                        ? Lookup.Error(3343, "'" + filepath + "'은(는) 인식할 수 없는 데이터베이스 형식입니다.")
                        : Lookup.Error(7866, "'" + filepath + "' 데이터베이스를 열 수 없습니다. 파일이 없습니다.");
                if (!f.Accepts(bstrPassword ?? ""))
                    throw Lookup.Error(3031, "암호가 올바르지 않습니다.");

                db = new Database(f, () => { lock (Sync) return macros.Select(m => m.Key).ToList(); });
                file = f;
                Defs.AddRange(f.Forms.Select(e => new DocDef(e, false)));
                Defs.AddRange(f.Reports.Select(e => new DocDef(e, true)));
                macros.AddRange(f.Macros.Select(e => new KeyValuePair<string, string>(DatabaseFile.NameOf(e), e.Value)));
            }
            vbe.SetFileName(filepath.Substring(filepath.LastIndexOfAny(new[] { '/', '\\' }) + 1));
        }

        public void CloseCurrentDatabase()
        {
            lock (Sync)
            {
                foreach (OpenDoc d in OpenDocs)
                    d.Closed = true;
                OpenDocs.Clear();
                ActiveDoc = null;
                Defs.Clear();
                macros.Clear();
                if (db != null)
                    db.Close();
                db = null;
                file = null;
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

        internal string MacroText(string name)
        {
            lock (Sync)
                return macros.Where(m => Lookup.Same(m.Key, name)).Select(m => m.Value).FirstOrDefault();
        }

        /// <summary>acMacro만: 파일 내용(UTF-8, BOM 가능)이 ObjectName 매크로가 된다.</summary>
        public void LoadFromText(AcObjectType ObjectType, string ObjectName, string FileName)
        {
            if (ObjectType != AcObjectType.acMacro)
                throw Lookup.Error(2486, "이 개체 형식은 텍스트에서 불러올 수 없습니다.");
            string text = File.ReadAllText(FileName, Encoding.UTF8);
            lock (Sync)
            {
                if (file == null)
                    throw Lookup.Error(2486, "열린 데이터베이스가 없습니다.");
                macros.RemoveAll(m => Lookup.Same(m.Key, ObjectName));
                macros.Add(new KeyValuePair<string, string>(ObjectName, text));
            }
        }

        public DoCmd DoCmd { get; private set; }
        public Screen Screen { get; private set; }
        public VBE VBE { get { return vbe; } }

        public Forms Forms
        {
            get
            {
                lock (Sync)
                    return new Forms(OpenDocs.Where(d => !d.Def.IsReport).Select(d => (Form)d.Owner).ToList());
            }
        }

        public Reports Reports
        {
            get
            {
                lock (Sync)
                    return new Reports(OpenDocs.Where(d => d.Def.IsReport).Select(d => (Report)d.Owner).ToList());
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

        public dynamic Eval(string StringExpr)
        {
            string e = (StringExpr ?? "").Trim();
            return Engine.Eval(e.StartsWith("=") ? e.Substring(1) : e);
        }

        /// <summary>데이터베이스를 닫고 이 Access의 창을 모두 없앤다.</summary>
        public override void Quit(AcQuitOption Option = AcQuitOption.acQuitSaveAll)
        {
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
        public AccessObject this[object index] { get { return Lookup.Find(items, index, x => x.Name, 2467, "개체"); } }
        public IEnumerator<AccessObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class AccessObject
    {
        internal AccessObject(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>활성 폼/보고서와 그 안에서 포커스를 가진 컨트롤.</summary>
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

        public Form ActiveForm
        {
            get
            {
                lock (app.Sync)
                {
                    Form f = app.ActiveDoc == null ? null : app.ActiveDoc.Owner as Form;
                    if (f == null)
                        throw Lookup.Error(2475, "활성 폼이 없습니다.");
                    return f;
                }
            }
        }
    }
}
