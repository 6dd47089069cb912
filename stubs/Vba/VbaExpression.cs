// Stand-in for VBA expression evaluation and name binding in Access (&, Err, DoCmd,
// MsgBox/InputBox, constants, calls of procedures in the current, standard and form/report modules).
// An expression is evaluated while it is parsed, left to right, as VBA evaluates it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace StandIn
{
    /// <summary>한 번의 실행(Run, Eval, 매크로, 이벤트)의 상태: Err 개체, 호출 깊이, 지금 문</summary>
    internal sealed class VbaContext
    {
        internal int ErrNumber, Depth;
        internal string ErrDescription = "", Stmt = "";

        internal void SetErr(VbaError e) { ErrNumber = e.Number; ErrDescription = e.Description; }
        internal void ClearErr() { ErrNumber = 0; ErrDescription = ""; }
    }

    /// <summary>프로시저 호출 하나: 지역 변수(함수 이름 = 반환 값), 다음 문, 오류 처리 상태</summary>
    internal sealed class VbaFrame
    {
        internal readonly VbaProc Proc;
        internal readonly Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal int Pc, Handler = -1;
        internal bool Exit, ResumeNext, InHandler;

        internal VbaFrame(VbaProc proc) { Proc = proc; }
    }

    internal sealed class VbaEval
    {
        /// <summary>DoCmd 문에 쓰는 상수</summary>
        static readonly Dictionary<string, object> Constants = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "acForm", 2 }, { "acReport", 3 }, { "acNormal", 0 }, { "acDesign", 1 },
            { "acViewNormal", 0 }, { "acViewPreview", 2 }, { "acViewReport", 5 },
        };

        sealed class Seg
        {
            internal string Name;
            internal List<object> Args;     // 괄호가 없으면 null
        }

        readonly VbaEngine engine;
        readonly VbaContext ctx;
        readonly VbaFrame f;
        readonly List<VbaToken> t;
        int pos;

        internal VbaEval(VbaEngine engine, VbaContext ctx, VbaFrame f, List<VbaToken> tokens)
        {
            this.engine = engine;
            this.ctx = ctx;
            this.f = f;
            t = tokens;
        }

        VbaToken Peek()
        {
            return pos < t.Count ? t[pos] : null;
        }

        bool Accept(string s)
        {
            if (Peek() == null || !Peek().Is(s))
                return false;
            pos++;
            return true;
        }

        /// <summary>남은 토큰이 있으면 지원하지 않는 문</summary>
        internal object End(object value)
        {
            if (pos < t.Count)
                throw VbaEngine.Unsupported(ctx.Stmt);
            return value;
        }

        #region 식
        /// <summary>값 [&amp; 값]...</summary>
        internal object Expression()
        {
            // Only & joins values; VBA's arithmetic, comparison and logical operators are not
            // read, so a statement that uses them reaches End with tokens left over and throws.
            object v = Value();
            while (Accept("&"))
                v = ToStr(v) + ToStr(Value());
            return v;
        }

        object Value()
        {
            VbaToken x = Peek();
            if (x != null && (x.Kind == TokKind.Str || x.Kind == TokKind.Num))
            {
                pos++;
                return x.Value;
            }
            return Reference(false, true);
        }
        #endregion

        #region 이름
        /// <summary>이름 경로(A.B(args).C)를 읽어 값/호출로 푼다. bareArgs: 문으로 쓴 호출의 괄호 없는 인자들.</summary>
        internal object Reference(bool bareArgs, bool value = false)
        {
            List<Seg> segs = new List<Seg>();
            do
            {
                VbaToken x = Peek();
                if (x == null || x.Kind != TokKind.Id)
                    throw VbaEngine.Unsupported(ctx.Stmt);
                pos++;
                segs.Add(new Seg { Name = x.Text, Args = Accept("(") ? Arguments(true) : null });
            } while (Accept("."));
            return Resolve(segs, bareArgs && pos < t.Count ? Arguments(false) : null, value);
        }

        List<object> Arguments(bool parenthesized)
        {
            List<object> list = new List<object>();
            if (parenthesized && Accept(")"))
                return list;
            do
                list.Add(Expression());
            while (Accept(","));
            if (parenthesized && !Accept(")"))
                throw VbaEngine.Unsupported(ctx.Stmt);
            return list;
        }

        object Resolve(List<Seg> segs, List<object> extra, bool value)
        {
            string a = segs[0].Name;
            List<object> none = new List<object>();
            if (segs.Count == 1)
            {
                List<object> args = segs[0].Args ?? extra;
                object v;
                if (Eq(a, "MsgBox"))
                    return engine.MsgBox(args ?? none);
                if (Eq(a, "InputBox"))
                    return engine.InputBox(args ?? none);
                // Only the names in Constants are known; a VBA constant such as vbYesNo is not,
                // and when used as a value it reads as Empty.
                if (args == null && (f.Vars.TryGetValue(a, out v) || Constants.TryGetValue(a, out v)))
                    return v;
                VbaProc p = engine.FindProc(f.Proc.Module, a);
                if (p != null)
                    return Call(p, args ?? none);
                if (value && args == null)
                    return null;        // 선언하지 않은 변수 = Empty
                throw new VbaError(35);
            }

            if (segs.Count == 2 && segs[0].Args == null)
            {
                string b = segs[1].Name;
                List<object> args = segs[1].Args ?? extra ?? none;
                if (Eq(a, "Err") && Eq(b, "Number")) return ctx.ErrNumber;
                if (Eq(a, "Err") && Eq(b, "Description")) return ctx.ErrDescription;
                if (Eq(a, "Err") && Eq(b, "Raise"))
                {
                    // Err.Raise number[, source[, description]]: source는 쓰지 않는다
                    if (args.Count < 1)
                        throw new VbaError(449);
                    throw new VbaError((int)ToNum(args[0]), Arg(args, 2));
                }
                if (Eq(a, "DoCmd"))
                    return engine.DoCmd(b, args, ctx.Stmt);
                VbaSource m = engine.FindModule(a);
                if (m != null)
                    return CallIn(m, segs[1], extra);
            }

            // Forms.Item("X").Proc / Reports.Item("X").Proc: 열린 폼/보고서 X의 모듈(Form_X / Report_X)
            bool report = Eq(a, "Reports");
            if ((report || Eq(a, "Forms")) && segs.Count == 3 && segs[0].Args == null && Eq(segs[1].Name, "Item")
                && segs[1].Args != null && segs[1].Args.Count == 1)
            {
                string name = ToStr(segs[1].Args[0]);
                VbaSource m = engine.FindModule((report ? "Report_" : "Form_") + name);
                if (m == null)
                    throw new VbaError(2450, string.Format("'{0}' {1}을(를) 찾을 수 없습니다.", name, report ? "보고서" : "폼"));
                return CallIn(m, segs[2], extra);
            }
            throw VbaEngine.Unsupported(ctx.Stmt);
        }

        object CallIn(VbaSource module, Seg seg, List<object> extra)
        {
            VbaProc p = module.Find(seg.Name);
            if (p == null || (p.IsPrivate && module != f.Proc.Module))
                throw new VbaError(35);
            return Call(p, seg.Args ?? extra ?? new List<object>());
        }

        object Call(VbaProc p, List<object> args)
        {
            string stmt = ctx.Stmt;
            object v = engine.Invoke(ctx, p, args);
            ctx.Stmt = stmt;
            return v;
        }

        internal static bool Eq(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>i번째 인자의 글 (없으면 null)</summary>
        internal static string Arg(List<object> a, int i)
        {
            return i < a.Count ? ToStr(a[i]) : null;
        }
        #endregion

        #region 값
        internal static string ToStr(object o)
        {
            // Always formats with the invariant culture, while VBA's implicit conversion follows
            // the system locale, so 1.5 gives "1.5" here even where VBA would write "1,5".
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        internal static double ToNum(object o)
        {
            double d;
            if (o is string && !double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new VbaError(13);
            // A DBNull that reaches here makes Convert throw InvalidCastException rather than
            // raising VBA's error 94.
            return Convert.ToDouble(o, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
