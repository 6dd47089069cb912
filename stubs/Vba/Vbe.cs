// Stand-in for the VBA editor object model (Microsoft.Vbe.Interop: VBE, Window, VBProject,
// VBComponents, VBComponent, CodeModule, vbext_ComponentType) of one Access instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Microsoft.Vbe.Interop
{
    public enum vbext_ComponentType
    {
        vbext_ct_StdModule = 1
    }

    /// <summary>VBA 편집기. Access마다 하나, 숨은 창(wndclass_desked_gsk)으로 시작한다.</summary>
    public class VBE
    {
        internal const string BaseCaption = "Microsoft Visual Basic for Applications";

        internal VBE(int process, IntPtr accessMainWindow)
        {
            Process = process;
            AccessWindow = accessMainWindow;
            MainWindow = new Window(Desktop.CreateWindow(process, "wndclass_desked_gsk", BaseCaption, IntPtr.Zero, false), BaseCaption);
            ActiveVBProject = new VBProject();
        }

        internal int Process { get; private set; }
        internal IntPtr AccessWindow { get; private set; }

        /// <summary>연 데이터베이스의 파일 이름을 창 제목에 넣는다.</summary>
        internal void SetFileName(string fileName)
        {
            MainWindow.SetCaption(BaseCaption + " - " + fileName);
        }

        public Window MainWindow { get; private set; }
        public VBProject ActiveVBProject { get; private set; }
    }

    public class Window
    {
        string caption;

        internal Window(IntPtr handle, string caption)
        {
            Handle = handle;
            this.caption = caption;
        }

        internal IntPtr Handle { get; private set; }

        internal void SetCaption(string value)
        {
            caption = value;
            Desktop.SetCaption(Handle, value);
        }

        public bool Visible
        {
            get { return Desktop.IsVisible(Handle); }
            set { Desktop.SetVisible(Handle, value); }
        }

        public string Caption { get { return caption; } }
    }

    public class VBProject
    {
        internal VBProject() { VBComponents = new VBComponents(); }
        public VBComponents VBComponents { get; private set; }
    }

    /// <summary>VBComponents.Add로 만든 표준 모듈들 (폼/보고서 모듈은 Form.Module 쪽에 있다)</summary>
    public class VBComponents : IEnumerable<VBComponent>
    {
        /// <summary>
        /// Holds only the modules made by Add; in Access the real collection also lists each form's
        /// and report's module.
        /// </summary>
        readonly List<VBComponent> items = new List<VBComponent>();

        internal VBComponents() { }

        /// <summary>
        /// ComponentType is ignored and the module's source gets an empty name, where VBA names a
        /// new standard module Module1, Module2 and so on.
        /// </summary>
        public VBComponent Add(vbext_ComponentType ComponentType)
        {
            VBComponent comp = new VBComponent();
            lock (items) items.Add(comp);
            return comp;
        }

        public void Remove(VBComponent VBComponent)
        {
            lock (items) items.Remove(VBComponent);
        }

        public IEnumerator<VBComponent> GetEnumerator()
        {
            lock (items) return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class VBComponent
    {
        internal VBComponent()
        {
            CodeModule = new CodeModule(new VbaSource("", ""));
        }

        public CodeModule CodeModule { get; private set; }
    }

    public class CodeModule
    {
        internal CodeModule(VbaSource source) { Source = source; }
        internal VbaSource Source { get; private set; }

        /// <summary>
        /// Appends the text at the end of the module, whereas VBA inserts it before the module's
        /// first procedure.
        /// </summary>
        public void AddFromString(string String)
        {
            Source.Add(String);
        }
    }
}
