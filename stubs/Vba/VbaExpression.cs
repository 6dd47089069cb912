// Stand-in for VBA expression evaluation and name binding in Access (operators, Err, DoCmd,
// MsgBox/InputBox, constants, calls of procedures in the current, standard and form/report modules).
// An expression is evaluated while it is parsed, left to right, as VBA evaluates it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace StandIn
{
    /// <summary>한 번의 실행(Run, Eval, 매크로, 이벤트)의 상태: Err 개체, 호출 깊이, 지금 문</summary>
    internal sealed class VbaContext
    {
        internal int ErrNumber, Depth;
        internal string ErrDescription = "", ErrSource = "", Stmt = "";

        internal void SetErr(VbaError e) { ErrNumber = e.Number; ErrDescription = e.Description; ErrSource = e.Source; }
        internal void ClearErr() { ErrNumber = 0; ErrDescription = ErrSource = ""; }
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
        internal static readonly object Missing = new object();

        internal static readonly Dictionary<string, object> Constants = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "True", true }, { "False", false }, { "Empty", null }, { "Nothing", null }, { "Null", DBNull.Value },
            { "vbCrLf", "\r\n" }, { "vbNewLine", "\r\n" }, { "vbCr", "\r" }, { "vbLf", "\n" }, { "vbTab", "\t" }, { "vbNullString", "" },
            { "vbOKOnly", 0 }, { "vbOK", 1 }, { "vbCritical", 16 }, { "vbQuestion", 32 }, { "vbExclamation", 48 }, { "vbInformation", 64 },
            { "acDefault", -1 }, { "acTable", 0 }, { "acQuery", 1 }, { "acForm", 2 }, { "acReport", 3 }, { "acMacro", 4 },
            { "acNormal", 0 }, { "acDesign", 1 }, { "acPreview", 2 }, { "acFormDS", 3 },
            { "acViewNormal", 0 }, { "acViewDesign", 1 }, { "acViewPreview", 2 }, { "acViewReport", 5 },
            { "acSavePrompt", 0 }, { "acSaveYes", 1 }, { "acSaveNo", 2 },
        };

        /// <summary>이항 연산자, 우선 순위가 낮은 것부터</summary>
        static readonly string[][] Levels =
        {
            new[] { "Or" }, new[] { "And" }, new[] { "=", "<>", "<=", ">=", "<", ">" }, new[] { "&" }, new[] { "+", "-" }, new[] { "*", "/" }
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

        VbaToken Peek(int ahead = 0)
        {
            return pos + ahead < t.Count ? t[pos + ahead] : null;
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
        internal object Expression()
        {
            return Binary(0);
        }

        object Binary(int level)
        {
            if (level == Levels.Length)
                return Unary();
            if (level == 2 && Accept("Not"))
                return !ToBool(Binary(2));
            object l = Binary(level + 1);
            string op;
            while ((op = Levels[level].FirstOrDefault(Accept)) != null)
                l = Apply(op, l, Binary(level + 1));
            return l;
        }

        static object Apply(string op, object l, object r)
        {
            switch (op)
            {
                case "Or": return ToBool(l) | ToBool(r);
                case "And": return ToBool(l) & ToBool(r);
                case "&": return ToStr(l) + ToStr(r);
                case "+": return l is string && r is string ? (string)l + (string)r : Number(ToNum(l) + ToNum(r), l, r);
                case "-": return Number(ToNum(l) - ToNum(r), l, r);
                case "*": return Number(ToNum(l) * ToNum(r), l, r);
                case "/":
                    if (ToNum(r) == 0)
                        throw new VbaError(11);
                    return ToNum(l) / ToNum(r);
            }
            int c = (l is string || l == null) && (r is string || r == null)
                ? string.CompareOrdinal(ToStr(l), ToStr(r)) : ToNum(l).CompareTo(ToNum(r));
            switch (op)
            {
                case "=": return c == 0;
                case "<>": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                default: return c >= 0;
            }
        }

        object Unary()
        {
            if (Accept("-"))
            {
                object v = Unary();
                return Number(-ToNum(v), v, v);
            }
            VbaToken x = Peek();
            if (x != null && (x.Kind == TokKind.Str || x.Kind == TokKind.Num))
            {
                pos++;
                return x.Value;
            }
            if (!Accept("("))
                return Reference(false, true);
            object e = Expression();
            if (!Accept(")"))
                throw VbaEngine.Unsupported(ctx.Stmt);
            return e;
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
            } while (Accept(".") || Accept("!"));
            return Resolve(segs, bareArgs && pos < t.Count ? Arguments(false) : null, value);
        }

        List<object> Arguments(bool parenthesized)
        {
            List<object> list = new List<object>();
            if (parenthesized && Accept(")"))
                return list;
            while (true)
            {
                VbaToken x = Peek();
                if (x == null || x.Is(",") || (parenthesized && x.Is(")")))
                    list.Add(Missing);
                else if (Peek(1) != null && Peek(1).Is(":="))
                    throw VbaEngine.Unsupported(ctx.Stmt);       // 이름 있는 인자
                else
                    list.Add(Expression());
                if (Accept(","))
                    continue;
                if (parenthesized && !Accept(")"))
                    throw VbaEngine.Unsupported(ctx.Stmt);
                return list;
            }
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
                if (Eq(a, "Err") && Eq(b, "Source")) return ctx.ErrSource;
                if (Eq(a, "Err") && Eq(b, "Clear"))
                {
                    ctx.ClearErr();
                    return null;
                }
                if (Eq(a, "Err") && Eq(b, "Raise"))
                {
                    if (args.Count < 1 || args[0] == Missing)
                        throw new VbaError(449);
                    throw new VbaError((int)ToNum(args[0]), Arg(args, 2), Arg(args, 1));
                }
                if (Eq(a, "DoCmd"))
                    return engine.DoCmd(b, args, ctx.Stmt);
                if (Eq(a, "Me") && Eq(b, "Name") && f.Proc.Module != null && f.Proc.Module.IsDocument)
                    return f.Proc.Module.Name.Substring(f.Proc.Module.Name.IndexOf('_') + 1);
                VbaSource m = engine.FindModule(a);
                if (m != null)
                    return CallIn(m, segs[1], extra);
            }

            if (Eq(a, "Forms") || Eq(a, "Reports"))
            {
                // Forms.Item("X").Proc 또는 Forms("X").Proc
                int k = segs[0].Args != null ? 1 : segs.Count > 2 && Eq(segs[1].Name, "Item") ? 2 : 0;
                List<object> item = k == 0 ? null : segs[k - 1].Args;
                if (item != null && item.Count == 1 && item[0] != Missing && segs.Count == k + 1)
                {
                    string name = ToStr(item[0]);
                    VbaSource m = engine.FindObjectModule(Eq(a, "Reports"), name);
                    if (m == null)
                        throw new VbaError(2450, string.Format("'{0}' {1}을(를) 찾을 수 없습니다.", name, Eq(a, "Reports") ? "보고서" : "폼"));
                    return CallIn(m, segs[k], extra);
                }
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

        static bool Eq(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>i번째 인자 (없거나 비었으면 null)</summary>
        internal static object Obj(List<object> a, int i)
        {
            return i < a.Count && a[i] != Missing ? a[i] : null;
        }

        internal static string Arg(List<object> a, int i)
        {
            object o = Obj(a, i);
            return o == null ? null : ToStr(o);
        }
        #endregion

        #region 값
        internal static string ToStr(object o)
        {
            if (o is bool)
                return (bool)o ? "True" : "False";
            return o is DBNull ? "" : Convert.ToString(o, CultureInfo.InvariantCulture) ?? "";
        }

        internal static double ToNum(object o)
        {
            double d;
            if (o is DBNull)
                throw new VbaError(94, "Null을 잘못 사용했습니다.");
            if (o is bool)
                return (bool)o ? -1 : 0;
            if (o is string && !double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new VbaError(13);
            return o == null ? 0 : Convert.ToDouble(o, CultureInfo.InvariantCulture);
        }

        internal static bool ToBool(object o)
        {
            bool b;
            if (o is bool || (o is string && bool.TryParse((string)o, out b)))
                return Convert.ToBoolean(o, CultureInfo.InvariantCulture);
            return o != null && !(o is DBNull) && ToNum(o) != 0;
        }

        /// <summary>정수끼리의 결과는 정수, 그 밖에는 Double</summary>
        static object Number(double d, object l, object r)
        {
            Func<object, bool> integral = o => o == null || o is int || o is short || o is byte || o is long || o is bool;
            if (integral(l) && integral(r) && d >= int.MinValue && d <= int.MaxValue)
                return (int)d;
            return d;
        }
        #endregion
    }
}
