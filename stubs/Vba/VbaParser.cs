// Stand-in for the VBA compiler of Access: splits module text into procedures and line-based
// statements of the small VBA subset that StandIn.VbaEngine runs (see stubs/README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIn
{
    /// <summary>모듈의 코드. Access의 Module(폼/보고서)과 VBE의 CodeModule(표준 모듈)이 하나씩 가진다.</summary>
    internal sealed class VbaSource
    {
        readonly object sync = new object();
        string text;
        Dictionary<string, VbaProc> procs;

        internal VbaSource(string name, string code, bool isDocument = false)
        {
            Name = name;
            text = code ?? "";
            IsDocument = isDocument;
        }

        internal string Name { get; private set; }
        /// <summary>폼/보고서 모듈 (Form_X / Report_X)</summary>
        internal bool IsDocument { get; private set; }

        internal void Add(string code)
        {
            lock (sync)
            {
                text = (text.Length == 0 || text.EndsWith("\n")) ? text + code : text + "\r\n" + code;
                procs = null;
            }
        }

        internal VbaProc Find(string name)
        {
            Dictionary<string, VbaProc> p;
            lock (sync)
                p = procs ?? (procs = VbaParser.ParseModule(this, text));
            VbaProc proc;
            return p.TryGetValue(name, out proc) ? proc : null;
        }
    }

    internal sealed class VbaParam
    {
        internal string Name, Type;
        internal bool Optional;
        internal List<VbaToken> Default;
    }

    internal sealed class VbaProc
    {
        internal string Name = "", Type;
        internal bool IsFunction, IsPrivate;
        internal VbaSource Module;
        internal List<VbaParam> Params = new List<VbaParam>();
        internal List<VbaStmt> Body = new List<VbaStmt>();
        internal Dictionary<string, int> Labels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>문 하나. Kind: label dim call invoke assign onerror goto exit if elseif else endif if1 bad</summary>
    internal sealed class VbaStmt
    {
        internal string Kind = "bad", Text;
        internal List<VbaToken> T = new List<VbaToken>();   // 문의 토큰 (Kind마다 다름)
        internal string Label;                               // goto/onerror 대상 (Resume Next는 null)
        internal int Next = -1, End = -1;                   // 블록 If: 다음 절, End If
        internal VbaStmt Then, Else;                         // 한 줄 If
    }

    internal enum TokKind { Str, Num, Id, Op }

    internal sealed class VbaToken
    {
        internal TokKind Kind;
        internal string Text;
        internal object Value;

        internal bool Is(string s)
        {
            return Kind != TokKind.Str && Kind != TokKind.Num && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal static class VbaParser
    {
        static readonly Regex Header = new Regex(@"^(?:(Public|Private|Friend)\s+)?(?:Static\s+)?(Sub|Function)\s+(\w+)\s*\((.*)\)\s*(?:As\s+(\w+))?$", RegexOptions.IgnoreCase);
        static readonly Regex EndProc = new Regex(@"^End\s+(Sub|Function)$", RegexOptions.IgnoreCase);
        static readonly Regex LabelLine = new Regex(@"^(\w+):(?!=)\s*(.*)$");

        /// <summary>문을 시작하는 예약어. Compile에서 처리하지 않은 것은 지원하지 않는 문이다.</summary>
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Call", "Dim", "Static", "On", "GoTo", "Exit", "If", "ElseIf", "Else", "End", "Let", "Resume", "For", "Next", "Do", "Loop",
            "While", "Wend", "Select", "Case", "With", "Set", "ReDim", "Const", "Stop", "Sub", "Function", "Private", "Public", "Option"
        };

        #region 모듈
        internal static Dictionary<string, VbaProc> ParseModule(VbaSource module, string text)
        {
            Dictionary<string, VbaProc> procs = new Dictionary<string, VbaProc>(StringComparer.OrdinalIgnoreCase);
            VbaProc cur = null;
            List<string> body = null;
            foreach (string line in LogicalLines(text))
            {
                Match m;
                if (cur == null)
                {
                    if (!(m = Header.Match(line)).Success)
                        continue;       // Option, 모듈 수준 선언 등은 무시
                    cur = new VbaProc
                    {
                        Name = m.Groups[3].Value,
                        IsFunction = m.Groups[2].Value.Equals("Function", StringComparison.OrdinalIgnoreCase),
                        IsPrivate = m.Groups[1].Value.Equals("Private", StringComparison.OrdinalIgnoreCase),
                        Type = m.Groups[5].Success ? m.Groups[5].Value : null,
                        Module = module
                    };
                    body = new List<string>();
                    try { ParseParams(cur, Lex(m.Groups[4].Value)); }
                    catch (Exception) { cur.Params.Clear(); body.Add(line); }     // 실행하면 이 줄을 이름 대는 오류
                }
                else if (EndProc.IsMatch(line))
                {
                    CompileBody(cur, body);
                    procs[cur.Name] = cur;
                    cur = null;
                }
                else
                    body.Add(line);
            }
            return procs;
        }

        /// <summary>[Optional] [ByVal|ByRef] name[()] [As T] [= default], ...</summary>
        static void ParseParams(VbaProc proc, List<VbaToken> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                VbaParam p = new VbaParam();
                for (; t[i].Is("Optional") || t[i].Is("ByVal") || t[i].Is("ByRef") || t[i].Is("ParamArray"); i++)
                    p.Optional |= t[i].Is("Optional");
                p.Name = t[i++].Text;
                if (i + 1 < t.Count && t[i].Is("(") && t[i + 1].Is(")"))
                    i += 2;
                if (i + 1 < t.Count && t[i].Is("As"))
                {
                    p.Type = t[i + 1].Text;
                    i += 2;
                }
                if (i < t.Count && t[i].Is("="))
                {
                    int end = t.FindIndex(i, x => x.Is(","));
                    end = end < 0 ? t.Count : end;
                    p.Default = t.GetRange(i + 1, end - i - 1);
                    i = end;
                }
                if (i < t.Count && !t[i].Is(","))
                    throw new FormatException();
                proc.Params.Add(p);
            }
        }

        /// <summary>줄 연속( _)을 잇고, 주석을 지우고, 빈 줄을 뺀 줄들</summary>
        static IEnumerable<string> LogicalLines(string text)
        {
            string pending = "";
            foreach (string raw in text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
            {
                string line = StripComment(raw).Trim();
                if (line == "_" || line.EndsWith(" _"))
                {
                    pending += line.Substring(0, line.Length - 1) + " ";
                    continue;
                }
                line = (pending + line).Trim();
                pending = "";
                if (line.Length > 0)
                    yield return line;
            }
        }

        static string StripComment(string line)
        {
            if (Regex.IsMatch(line, @"^\s*Rem(\s|$)", RegexOptions.IgnoreCase))
                return "";
            bool inStr = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                    inStr = !inStr;
                else if (line[i] == '\'' && !inStr)
                    return line.Substring(0, i);
            }
            return line;
        }
        #endregion

        #region 문
        /// <summary>Sub/Function 본문이나 매크로의 줄들을 문 목록으로 만들고 블록 If의 절들을 잇는다.</summary>
        internal static void CompileBody(VbaProc proc, IEnumerable<string> lines)
        {
            List<VbaStmt> body = proc.Body;
            foreach (string line in lines)
            {
                string rest = line;
                Match m = LabelLine.Match(line);
                if (m.Success && !Keywords.Contains(m.Groups[1].Value))
                {
                    proc.Labels[m.Groups[1].Value] = body.Count;
                    body.Add(new VbaStmt { Kind = "label", Text = line });
                    if ((rest = m.Groups[2].Value).Length == 0)
                        continue;
                }
                body.Add(Compile(rest));
            }

            Stack<List<int>> open = new Stack<List<int>>();
            for (int i = 0; i < body.Count; i++)
            {
                string kind = body[i].Kind;
                if (kind == "if")
                    open.Push(new List<int> { i });
                else if ((kind == "elseif" || kind == "else" || kind == "endif") && open.Count == 0)
                    body[i].Kind = "bad";
                else if (kind == "elseif" || kind == "else")
                    open.Peek().Add(i);
                else if (kind == "endif")
                {
                    List<int> clauses = open.Pop();
                    for (int k = 0; k < clauses.Count; k++)
                    {
                        body[clauses[k]].Next = k + 1 < clauses.Count ? clauses[k + 1] : i;
                        body[clauses[k]].End = i;
                    }
                }
            }
            foreach (List<int> clauses in open)
                body[clauses[0]].Kind = "bad";     // End If 없음
        }

        internal static VbaStmt Compile(string text)
        {
            try
            {
                return Compile(Lex(text), text);
            }
            catch (FormatException)
            {
                return new VbaStmt { Text = text };
            }
        }

        static VbaStmt Compile(List<VbaToken> t, string text)
        {
            VbaStmt s = new VbaStmt { Text = text };
            int n = t.Count;
            if (n == 0 || t[0].Kind != TokKind.Id)
                return s;
            Func<int, string, bool> at = (i, w) => i < n && t[i].Is(w);
            if (at(0, "Dim") || at(0, "Static"))
                Set(s, "dim", t.Skip(1));
            else if (at(0, "Call") && n > 1)
                Set(s, "call", t.Skip(1));
            else if (at(0, "On") && at(1, "Error") && n == 4 && at(2, "GoTo"))
                Set(s, "onerror", t.Skip(4)).Label = t[3].Text;
            else if (at(0, "On") && at(1, "Error") && n == 4 && at(2, "Resume") && at(3, "Next"))
                Set(s, "onerror", t.Skip(4));
            else if (at(0, "GoTo") && n == 2)
                Set(s, "goto", t.Skip(2)).Label = t[1].Text;
            else if (at(0, "Exit") && n == 2 && (at(1, "Sub") || at(1, "Function")))
                Set(s, "exit", t.Skip(2));
            else if ((at(0, "If") || at(0, "ElseIf")) && t.Any(x => x.Is("Then")))
            {
                int then = t.FindIndex(x => x.Is("Then")), els = t.FindIndex(then, x => x.Is("Else"));
                s.T = t.GetRange(1, then - 1);
                if (then == n - 1)
                    s.Kind = at(0, "If") ? "if" : "elseif";
                else if (at(0, "If"))
                {
                    // 한 줄 If: If cond Then stmt [Else stmt]
                    s.Kind = "if1";
                    s.Then = Compile(t.GetRange(then + 1, (els < 0 ? n : els) - then - 1), text);
                    s.Else = els < 0 ? null : Compile(t.Skip(els + 1).ToList(), text);
                }
            }
            else if (at(0, "Else") && n == 1)
                s.Kind = "else";
            else if (at(0, "End") && at(1, "If") && n == 2)
                s.Kind = "endif";
            else if (at(0, "Let") && at(2, "="))
                Set(s, "assign", t.Skip(1));
            else if (at(1, "="))
                Set(s, "assign", t);
            else if (!Keywords.Contains(t[0].Text))
                Set(s, "invoke", t);
            return s;
        }

        static VbaStmt Set(VbaStmt s, string kind, IEnumerable<VbaToken> tokens)
        {
            s.Kind = kind;
            s.T = tokens.ToList();
            return s;
        }
        #endregion

        #region 토큰
        /// <summary>문자열, 숫자, 이름([이름] 포함), 연산자. 읽을 수 없으면 FormatException.</summary>
        internal static List<VbaToken> Lex(string s)
        {
            List<VbaToken> list = new List<VbaToken>();
            for (int i = 0; i < s.Length; )
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c))
                    i++;
                else if (c == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= s.Length)
                            throw new FormatException("문자열이 끝나지 않았습니다.");
                        if (s[i] == '"' && (i + 1 >= s.Length || s[i + 1] != '"'))
                            break;
                        sb.Append(s[i]);
                        if (s[i] == '"')
                            i++;
                    }
                    i++;
                    list.Add(new VbaToken { Kind = TokKind.Str, Text = sb.ToString(), Value = sb.ToString() });
                }
                else if (char.IsDigit(c))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'))
                        i++;
                    string num = s.Substring(st, i - st);
                    double d = double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
                    object v = (num.IndexOf('.') < 0 && d <= int.MaxValue) ? (object)(int)d : d;
                    list.Add(new VbaToken { Kind = TokKind.Num, Text = num, Value = v });
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'))
                        i++;
                    list.Add(new VbaToken { Kind = TokKind.Id, Text = s.Substring(st, i - st) });
                    if (i < s.Length && s[i] == '$')
                        i++;        // Trim$ 같은 형식 문자
                }
                else if (c == '[')
                {
                    i = s.IndexOf(']', i) + 1;
                    if (i == 0)
                        throw new FormatException("]가 없습니다.");
                    list.Add(new VbaToken { Kind = TokKind.Id, Text = s.Substring(st + 1, i - st - 2) });
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    string op = two == "<>" || two == "<=" || two == ">=" || two == ":=" ? two : "(),.!&+-*/=<>:".IndexOf(c) >= 0 ? c.ToString() : null;
                    if (op == null)
                        throw new FormatException("알 수 없는 문자: " + c);
                    list.Add(new VbaToken { Kind = TokKind.Op, Text = op });
                    i += op.Length;
                }
            }
            return list;
        }
        #endregion
    }
}
