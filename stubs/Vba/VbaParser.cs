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

        internal VbaSource(string name, string code)
        {
            Name = name;
            text = code ?? "";
        }

        internal string Name { get; private set; }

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

    internal sealed class VbaProc
    {
        internal string Name = "", Type;
        internal bool IsFunction, IsPrivate;
        internal VbaSource Module;
        internal List<string> Params = new List<string>();
        internal List<VbaStmt> Body = new List<VbaStmt>();
        internal Dictionary<string, int> Labels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>문 하나. Kind: label dim call invoke assign onerror exit bad</summary>
    internal sealed class VbaStmt
    {
        internal string Kind = "bad", Text;
        internal List<VbaToken> T = new List<VbaToken>();   // 문의 토큰 (Kind마다 다름)
        internal string Label;                               // onerror 대상 (Resume Next는 null)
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
        /// <summary>
        /// Only Public or Private Sub and Function headers open a procedure here. A Property
        /// procedure, which VBA compiles, is skipped whole, because its lines and its End Property
        /// fall outside any procedure.
        /// </summary>
        static readonly Regex Header = new Regex(@"^(?:(Public|Private)\s+)?(Sub|Function)\s+(\w+)\s*\((.*)\)\s*(?:As\s+(\w+))?$", RegexOptions.IgnoreCase);
        /// <summary>
        /// ByVal, ByRef, Optional and ParamArray parameters, which VBA accepts, fail this pattern,
        /// and the header line is then left in the body as a bad statement.
        /// </summary>
        static readonly Regex Param = new Regex(@"^\s*(\w+)(?:\s+As\s+\w+)?\s*$", RegexOptions.IgnoreCase);
        static readonly Regex EndProc = new Regex(@"^End\s+(Sub|Function)$", RegexOptions.IgnoreCase);
        static readonly Regex LabelLine = new Regex(@"^(\w+):$");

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
            foreach (string line in Lines(text))
            {
                Match m;
                if (cur == null)
                {
                    if (!(m = Header.Match(line)).Success)
                        continue;       // Option 등은 무시
                    cur = new VbaProc
                    {
                        Name = m.Groups[3].Value,
                        IsFunction = m.Groups[2].Value.Equals("Function", StringComparison.OrdinalIgnoreCase),
                        IsPrivate = m.Groups[1].Value.Equals("Private", StringComparison.OrdinalIgnoreCase),
                        Type = m.Groups[5].Success ? m.Groups[5].Value : null,
                        Module = module
                    };
                    body = new List<string>();
                    // name [As T], ...: 그 밖의 매개 변수면 실행할 때 이 줄을 이름 대는 오류
                    string[] ps = m.Groups[4].Value.Trim().Length == 0 ? new string[0] : m.Groups[4].Value.Split(',');
                    if (ps.All(p => Param.IsMatch(p)))
                        cur.Params.AddRange(ps.Select(p => Param.Match(p).Groups[1].Value));
                    else
                        body.Add(line);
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

        /// <summary>주석을 지우고 빈 줄을 뺀 줄들</summary>
        internal static IEnumerable<string> Lines(string text)
        {
            // Every physical line is one statement: unlike in VBA, a trailing underscore does not
            // join lines, a colon does not split statements and Rem is not stripped.
            return (text ?? "").Split('\r', '\n').Select(l => StripComment(l).Trim()).Where(l => l.Length > 0);
        }

        static string StripComment(string line)
        {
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
        /// <summary>Sub/Function 본문이나 매크로의 줄들을 문 목록으로 만든다.</summary>
        internal static void CompileBody(VbaProc proc, IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                Match m = LabelLine.Match(line);
                if (m.Success)
                {
                    proc.Labels[m.Groups[1].Value] = proc.Body.Count;
                    proc.Body.Add(new VbaStmt { Kind = "label", Text = line });
                }
                else
                    proc.Body.Add(Compile(line));
            }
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
            // Only one name with an optional one-word type counts as a dim, while VBA also takes
            // lists, arrays and As New.
            if (at(0, "Dim") && (n == 2 || (n == 4 && at(2, "As"))) && t.Skip(1).All(x => x.Kind == TokKind.Id))
                Set(s, "dim", t.Skip(1));
            else if (at(0, "Call") && n > 1)
                Set(s, "call", t.Skip(1));
            else if (at(0, "On") && at(1, "Error") && n == 4 && at(2, "GoTo"))
                Set(s, "onerror", t.Skip(4)).Label = t[3].Text;
            else if (at(0, "On") && at(1, "Error") && n == 4 && at(2, "Resume") && at(3, "Next"))
                Set(s, "onerror", t.Skip(4));
            else if (at(0, "Exit") && n == 2 && (at(1, "Sub") || at(1, "Function")))
                Set(s, "exit", t.Skip(2));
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
        /// <summary>문자열, 숫자, 이름, 연산자 ( ) , . &amp; =. 읽을 수 없으면 FormatException.</summary>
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
                    // A literal without a dot becomes an int up to int.MaxValue, where VBA types
                    // 100 as Integer and 40000 as Long; hex and type-suffixed literals aren't read
                    // as numbers.
                    object v = (num.IndexOf('.') < 0 && d <= int.MaxValue) ? (object)(int)d : d;
                    list.Add(new VbaToken { Kind = TokKind.Num, Text = num, Value = v });
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'))
                        i++;
                    list.Add(new VbaToken { Kind = TokKind.Id, Text = s.Substring(st, i - st) });
                }
                else if ("(),.&=".IndexOf(c) >= 0)
                {
                    list.Add(new VbaToken { Kind = TokKind.Op, Text = c.ToString() });
                    i++;
                }
                else
                    throw new FormatException("알 수 없는 문자: " + c);
            }
            return list;
        }
        #endregion
    }
}
