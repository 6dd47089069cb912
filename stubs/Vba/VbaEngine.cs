// Stand-in for the VBA runtime inside Microsoft Access: Application.Run / Eval, DoCmd.RunMacro bodies
// and event procedures, interpreting the small VBA subset of VbaParser line by line. Dialogs
// (MsgBox, InputBox, the unhandled-error box) go to the stand-in desktop and block the running thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Access;
using Microsoft.Vbe.Interop;

namespace StandIn
{
    /// <summary>VBA 런타임 오류 (Err.Number / Err.Description)</summary>
    internal sealed class VbaError : Exception
    {
        /// <summary>
        /// The message defaults to the text for the number, and Description reads Message back, so
        /// a description passed in replaces that text; for example new VbaError(28) describes stack
        /// space.
        /// </summary>
        internal VbaError(int number, string description = null) : base(description ?? Describe(number))
        {
            Number = number;
        }

        internal int Number { get; private set; }
        internal string Description { get { return Message; } }

        static string Describe(int number)
        {
            // Any number without its own case, such as 5, 440 or 445 when no description is
            // passed, gets the generic application- or object-defined error text.
            switch (number)
            {
                case 13: return "형식이 일치하지 않습니다.";
                case 28: return "스택 공간이 부족합니다.";
                case 35: return "Sub 또는 Function이 정의되지 않았습니다.";
                case 449: return "인수가 선택 사항이 아닙니다.";
                case 450: return "인수의 개수가 잘못되었거나 속성 할당이 잘못되었습니다.";
                default: return "응용 프로그램 정의 오류 또는 개체 정의 오류입니다.";
            }
        }
    }

    /// <summary>
    /// Runs VBA for the Access application through four entry points, each wrapped by Enter. The
    /// evaluator is built with the engine itself, so it can reach procedure lookup and the MsgBox,
    /// InputBox and DoCmd built-ins below.
    /// </summary>
    internal class VbaEngine
    {
        readonly Microsoft.Office.Interop.Access.Application app;

        /// <summary>이 스레드에서 겹쳐 들어온 진입점의 수. Kill은 가장 바깥 진입점이 조용히 끝낸다.</summary>
        [ThreadStatic] static int entryDepth;

        internal VbaEngine(Microsoft.Office.Interop.Access.Application app)
        {
            this.app = app;
        }

        /// <summary>
        /// Read from the application on every use, not cached.
        /// </summary>
        VBE Vbe { get { return app.VBE; } }

        #region 진입점
        /// <summary>Application.Run: 함수의 값, Sub면 null. 처리되지 않은 오류는 COMException.</summary>
        internal dynamic Run(string name)
        {
            return Enter(() =>
            {
                // Prefixing "Call" lets the parser handle the name as a call statement; if the
                // text parses as any other kind, error 35 is raised.
                VbaStmt s = VbaParser.Compile("Call " + name);
                if (s.Kind != "call")
                    throw new VbaError(35);
                VbaContext ctx = new VbaContext { Stmt = s.Text };
                // An empty procedure serves as the calling frame, and Reference(false) reads the
                // call form.
                return Eval(ctx, new VbaFrame(new VbaProc()), s.T, e => e.Reference(false));
            }, ToCom);
        }

        /// <summary>Application.Eval: 앞의 '='는 무시. 오류는 COMException.</summary>
        internal dynamic Eval(string expression)
        {
            return Enter(() =>
            {
                string text = (expression ?? "").Trim();
                // Trims first, then strips only one leading '=', so " =1+2 " becomes "1+2".
                text = text.StartsWith("=") ? text.Substring(1) : text;
                VbaContext ctx = new VbaContext { Stmt = text };
                List<VbaToken> t;
                try { t = VbaParser.Lex(text); }
                catch (FormatException) { throw Unsupported(text); }
                // Reads one expression; Eval then requires every token to be consumed.
                return Eval(ctx, new VbaFrame(new VbaProc()), t, e => e.Expression());
            }, ToCom);
        }

        /// <summary>DoCmd.RunMacro의 본문 (한 줄에 한 문). 오류는 설명을 담은 COMException.</summary>
        internal void RunMacro(string statements)
        {
            Enter(() =>
            {
                VbaProc proc = new VbaProc();
                // Each line becomes one statement in the body of a nameless procedure, run in a
                // fresh context.
                VbaParser.CompileBody(proc, VbaParser.Lines(statements));
                Exec(new VbaContext(), new VbaFrame(proc));
                return null;
            }, ToCom);
        }

        /// <summary>
        /// 이벤트 프로시저 (Control.SetFocus의 GotFocus). 모듈에 그 프로시저가 없으면 아무 일도 없다.
        /// 처리되지 않은 오류: VBE 창이 보이게 되고, VBE 창이 소유한 오류 상자가 닫힐 때까지 막힌다.
        /// </summary>
        internal void RunEvent(Microsoft.Office.Interop.Access.Module module, string procedure)
        {
            VbaError error = null;
            // The onError callback only stores the error and returns null, so Enter swallows it
            // and the dialog can be shown after the run.
            Enter(() =>
            {
                VbaProc proc = module.Source.Find(procedure);
                if (proc != null)
                    Invoke(new VbaContext(), proc, new List<object>());
                return null;
            }, e => { error = e; return null; });
            if (error == null)
                return;
            VBE vbe = Vbe;
            // The VBE window is made visible before the error box it owns is shown.
            vbe.MainWindow.Visible = true;
            // Wrapped in its own Enter so a kill while the box is open ends quietly, and any other
            // failure is dropped by the null-returning callback.
            Enter(() => Desktop.ShowDialog(vbe.Process, vbe.MainWindow.Handle, "Microsoft Visual Basic",
                string.Format("런타임 오류 '{0}':\r\n\r\n{1}", error.Number, error.Description), null, "확인"), e => null);
        }

        /// <summary>
        /// 진입점 공통: 프로세스가 Kill되어 풀려난 실행은 가장 바깥에서 조용히 끝나고(null),
        /// 그 밖의 예외는 VBA 오류로 바꿔 onError에 넘긴다 (돌려준 예외가 있으면 던진다).
        /// </summary>
        object Enter(Func<object> body, Func<VbaError, Exception> onError)
        {
            // Only the outermost entry on the thread starts a desktop run; nested entries just
            // raise the depth, and the finally block ends the run when the depth returns to zero.
            if (entryDepth++ == 0)
                Desktop.BeginRun();
            try
            {
                return body();
            }
            catch (ProcessKilledException)
            {
                // Inner entries rethrow so the kill unwinds to the outermost one, which returns
                // null.
                if (entryDepth > 1)
                    throw;
                return null;
            }
            catch (Exception e)
            {
                // Every other exception becomes a VbaError; onError returns the exception to
                // throw, or null to return null.
                Exception x = onError(ToVbaError(e));
                if (x != null)
                    throw x;
                return null;
            }
            finally
            {
                if (--entryDepth == 0)
                    Desktop.EndRun();
            }
        }

        static Exception ToCom(VbaError e)
        {
            // Packs the number into the low 16 bits under 0x800A0000; error 35 becomes 0x800A0023.
            // ToVbaError unpacks this form back to 35.
            return new COMException(e.Description, unchecked((int)0x800A0000) | (e.Number & 0xFFFF));
        }
        #endregion

        #region 실행
        internal object Invoke(VbaContext ctx, VbaProc proc, List<object> args)
        {
            // ctx.Depth counts nesting across one context, so the 100th nested call fails with
            // error 28.
            if (ctx.Depth >= 100)
                throw new VbaError(28);
            // Too few arguments give 449, too many give 450.
            if (args.Count != proc.Params.Count)
                throw new VbaError(args.Count < proc.Params.Count ? 449 : 450);
            VbaFrame f = new VbaFrame(proc);
            for (int i = 0; i < args.Count; i++)
                f.Vars[proc.Params[i]] = args[i];
            if (proc.IsFunction)
                f.Vars[proc.Name] = DefaultOf(proc.Type);
            ctx.Depth++;
            try
            {
                Exec(ctx, f);
            }
            finally
            {
                // Restored in finally so an error that escapes does not leave the depth raised.
                ctx.Depth--;
            }
            return proc.IsFunction ? f.Vars[proc.Name] : null;
        }

        /// <summary>문을 차례로 실행. 오류는 On Error 상태대로 처리하고, 처리기가 없으면 호출자에게 올린다.</summary>
        void Exec(VbaContext ctx, VbaFrame f)
        {
            List<VbaStmt> body = f.Proc.Body;
            while (!f.Exit && f.Pc < body.Count)
            {
                // Checked before every statement, so a killed process stops even a long loop of
                // statements.
                if (!Desktop.IsAlive(Vbe.Process))
                    throw new ProcessKilledException();
                // Pc moves past the statement before it runs, so Resume Next simply continues with
                // the next one.
                VbaStmt s = body[f.Pc++];
                try
                {
                    ctx.Stmt = s.Text;
                    Exec(ctx, f, s);
                }
                catch (Exception ex) when (!(ex is ProcessKilledException))
                {
                    VbaError e = ToVbaError(ex);
                    // Without Resume Next, the error goes to the caller when no handler is set or
                    // the handler itself is already running.
                    if (!f.ResumeNext && (f.Handler < 0 || f.InHandler))
                        throw e;
                    // Records Err; then either continues (Resume Next) or jumps to the handler
                    // label's index.
                    ctx.SetErr(e);
                    if (!f.ResumeNext)
                    {
                        f.InHandler = true;
                        f.Pc = f.Handler;
                    }
                }
            }
        }

        static VbaError ToVbaError(Exception ex)
        {
            COMException com = ex as COMException;
            if (ex is VbaError)
                return (VbaError)ex;
            if (com != null)
                return new VbaError((com.ErrorCode & 0xFFFF0000) == 0x800A0000 ? com.ErrorCode & 0xFFFF : com.ErrorCode, ex.Message);
            return new VbaError(440, ex.Message);    // 자동화 오류
        }

        void Exec(VbaContext ctx, VbaFrame f, VbaStmt s)
        {
            switch (s.Kind)
            {
                case "label":
                    break;
                case "dim":
                    // Dim x [As T]: 아직 없는 변수를 그 형식의 기본값으로
                    if (!f.Vars.ContainsKey(s.T[0].Text))
                        f.Vars[s.T[0].Text] = DefaultOf(s.T.Count == 3 ? s.T[2].Text : null);
                    break;
                case "call":
                case "invoke":
                    // The invoke and call kinds differ only in the flag given to Reference.
                    Eval(ctx, f, s.T, e => e.Reference(s.Kind == "invoke"));
                    break;
                case "assign":
                    // Skips the name and '=' tokens to evaluate the right-hand side.
                    f.Vars[s.T[0].Text] = Eval(ctx, f, s.T.Skip(2).ToList(), e => e.Expression());
                    break;
                case "onerror":
                    // On Error clears Err and leaves any running handler.
                    ctx.ClearErr();
                    f.InHandler = false;
                    // No label means Resume Next; "0" turns handling off; any other label must
                    // exist, or error 5 is raised.
                    f.ResumeNext = s.Label == null;
                    f.Handler = s.Label == null || s.Label == "0" ? -1 : LabelIndex(f, s.Label);
                    break;
                case "exit":
                    ctx.ClearErr();
                    // Exit clears Err and stops Exec's loop after this statement.
                    f.Exit = true;
                    break;
                default:
                    throw Unsupported(s.Text);
            }
        }

        /// <summary>토큰 전체를 read로 읽어야 한다 (남으면 지원하지 않는 문).</summary>
        object Eval(VbaContext ctx, VbaFrame f, List<VbaToken> t, Func<VbaEval, object> read)
        {
            VbaEval e = new VbaEval(this, ctx, f, t);
            return e.End(read(e));
        }

        static int LabelIndex(VbaFrame f, string label)
        {
            int i;
            if (!f.Proc.Labels.TryGetValue(label, out i))
                throw new VbaError(5, "레이블이 정의되지 않았습니다: " + label);
            return i;
        }

        /// <summary>String은 "", Integer/Long은 0, 그 밖에는 Empty</summary>
        static object DefaultOf(string type)
        {
            // Matched case-insensitively, so "Long" gives 0.
            switch ((type ?? "").ToLowerInvariant())
            {
                case "string": return "";
                case "integer": case "long": return 0;
                default: return null;
            }
        }

        internal static VbaError Unsupported(string statement)
        {
            return new VbaError(445, "지원하지 않는 문입니다: " + statement);
        }
        #endregion

        #region 프로시저 찾기, 내장 기능
        /// <summary>이름만: 현재 모듈(Private 포함), 다음은 표준 모듈, 열린 폼/보고서 모듈의 Public</summary>
        internal VbaProc FindProc(VbaSource current, string name)
        {
            // The current module is searched first, Private procedures included; otherwise the
            // first Public match in Modules order wins, or null when none matches.
            VbaProc p = current == null ? null : current.Find(name);
            return p ?? Modules().Select(m => m.Find(name)).FirstOrDefault(x => x != null && !x.IsPrivate);
        }

        /// <summary>"Module.Proc"의 Module: 열린 폼/보고서의 모듈 (Form_X / Report_X)</summary>
        internal VbaSource FindModule(string name)
        {
            // The name comparison uses VbaEval.Eq.
            return Modules().FirstOrDefault(m => VbaEval.Eq(m.Name, name));
        }

        /// <summary>표준 모듈(VBComponents.Add, 이름 없음)과 열린 폼/보고서의 모듈</summary>
        IEnumerable<VbaSource> Modules()
        {
            // Lazily yields standard modules, then forms, then reports, reading the live
            // collections on each call.
            foreach (VBComponent c in Vbe.ActiveVBProject.VBComponents)
                yield return c.CodeModule.Source;
            foreach (Form f in app.Forms)
                yield return f.Module.Source;
            foreach (Report r in app.Reports)
                yield return r.Module.Source;
        }

        /// <summary>MsgBox prompt[, buttons[, title]]: Access 주 창이 소유한 대화 상자, 확인 단추 하나</summary>
        internal object MsgBox(List<object> a)
        {
            if (a.Count == 0)
                throw new VbaError(449);
            // The third argument is the title; the result is always 1 whatever button closes the
            // box.
            Desktop.ShowDialog(Vbe.Process, Vbe.AccessWindow, Title(VbaEval.Arg(a, 2)), VbaEval.ToStr(a[0]), null, "확인");
            return 1;   // vbOK
        }

        /// <summary>InputBox(prompt[, title[, default]]): 확인이면 입력한 글, 취소나 닫기면 ""</summary>
        internal object InputBox(List<object> a)
        {
            if (a.Count == 0)
                throw new VbaError(449);
            // The second argument is the title and the third the default text; a null dialog
            // result becomes "".
            return Desktop.ShowDialog(Vbe.Process, Vbe.AccessWindow, Title(VbaEval.Arg(a, 1)),
                VbaEval.ToStr(a[0]), VbaEval.Arg(a, 2) ?? "", "확인", "취소") ?? "";
        }

        static string Title(string title)
        {
            // A null or empty title falls back to "Microsoft Access".
            return string.IsNullOrEmpty(title) ? "Microsoft Access" : title;
        }

        /// <summary>DoCmd.OpenForm "F"[, view] / DoCmd.OpenReport "R"[, view] / DoCmd.Close [type, "name"]</summary>
        internal object DoCmd(string method, List<object> a, string statement)
        {
            // A missing argument takes the default; bare DoCmd.Close passes type -1 and a null
            // name.
            Func<int, int, int> num = (i, def) => i < a.Count ? (int)VbaEval.ToNum(a[i]) : def;
            // Close accepts up to two arguments; OpenForm and OpenReport need one or two, and any
            // other method raises error 445.
            if (VbaEval.Eq(method, "Close") && a.Count <= 2)
                app.DoCmd.Close((AcObjectType)num(0, -1), VbaEval.Arg(a, 1));
            else if (a.Count == 0 || a.Count > 2)
                throw Unsupported(statement);
            else if (VbaEval.Eq(method, "OpenForm"))
                app.DoCmd.OpenForm(VbaEval.Arg(a, 0), (AcFormView)num(1, 0));
            else if (VbaEval.Eq(method, "OpenReport"))
                app.DoCmd.OpenReport(VbaEval.Arg(a, 0), (AcView)num(1, 0));
            else
                throw Unsupported(statement);
            return null;
        }
        #endregion
    }
}
