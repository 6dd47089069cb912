/*
 * Implements four checks of whether a named form or report is open in the running Access
 * application, all sharing one Check routine. Each subclass only fixes three things: whether
 * reports or forms are searched, which state is expected, and which EventFunction.Messages entry
 * is formatted on failure.
 */
using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject.EventFunctions
{
    /// <summary>
    /// 폼/보고서 args[0]이 열려 있는지(또는 닫혀 있는지) 확인하는 검사 기능의 바탕 클래스.
    /// 실패 메시지는 EventFunction.Messages[MessageIndex].
    /// </summary>
    internal abstract class OpenStateFunction : IEventFunction
    {
        protected abstract bool IsReport { get; }
        protected abstract bool ExpectOpen { get; }
        protected abstract int MessageIndex { get; }

        public bool Check(Application app, out string message, string[] args)
        {
            // With no arguments the name is empty, and it is then looked up like any other name.
            string name = (args != null && args.Length > 0) ? args[0] : string.Empty;

            if (IsOpen(app, name) == ExpectOpen)
            {
                message = string.Empty;
                return true;
            }

            // The failure message receives the looked-up name as its {0} argument.
            message = string.Format(EventFunction.Messages[MessageIndex], name);
            return false;
        }

        /// <summary>
        /// Only objects in the application's Forms or Reports collections are enumerated. Names are
        /// compared with case-sensitive ordinal equality, so "Orders" does not match "orders".
        /// </summary>
        bool IsOpen(Application app, string name)
        {
            if (IsReport)
            {
                foreach (Report report in app.Reports)
                    if (report.Name == name)
                        return true;
            }
            else
            {
                foreach (Form form in app.Forms)
                    if (form.Name == name)
                        return true;
            }
            return false;
        }
    }

    /// <summary>폼 열기: 폼 args[0]이 열려 있는지</summary>
    internal class DidFormOpen : OpenStateFunction
    {
        /// <summary>
        /// The four subclasses use message indices 0 to 3 in this order: form open, form close,
        /// report open, report close.
        /// </summary>
        protected override bool IsReport { get { return false; } }
        protected override bool ExpectOpen { get { return true; } }
        protected override int MessageIndex { get { return 0; } }
    }

    /// <summary>폼 닫기: 폼 args[0]이 닫혀 있는지</summary>
    internal class DidFormClose : OpenStateFunction
    {
        protected override bool IsReport { get { return false; } }
        protected override bool ExpectOpen { get { return false; } }
        protected override int MessageIndex { get { return 1; } }
    }

    /// <summary>보고서 열기: 보고서 args[0]이 열려 있는지</summary>
    internal class DidReportOpen : OpenStateFunction
    {
        protected override bool IsReport { get { return true; } }
        protected override bool ExpectOpen { get { return true; } }
        protected override int MessageIndex { get { return 2; } }
    }

    /// <summary>보고서 닫기: 보고서 args[0]이 닫혀 있는지</summary>
    internal class DidReportClose : OpenStateFunction
    {
        protected override bool IsReport { get { return true; } }
        protected override bool ExpectOpen { get { return false; } }
        protected override int MessageIndex { get { return 3; } }
    }
}
