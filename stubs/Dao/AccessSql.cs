// Stand-in for the Jet/ACE SQL dialect: turns Access SQL and field validation rules (Access
// syntax) into SQLite SQL for the in-memory database behind the stand-in DAO.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIn
{
    internal static class AccessSql
    {
        // [이름] | "문자열" | '문자열' | #날짜# | 숫자 | 단어 | 두 글자 비교 | 그 밖의 한 글자
        static readonly Regex Token = new Regex(@"\[[^\]]*\]|""(?:[^""]|"""")*""|'(?:[^']|'')*'|#[^#\r\n]*#|\d+(?:\.\d+)?|\w+|<=|>=|<>|\S");

        internal static string Quote(string s)
        {
            return "'" + s.Replace("'", "''") + "'";
        }

        /// <summary>날짜는 'yyyy-MM-dd[ HH:mm:ss]' 텍스트로 저장하고 비교한다.</summary>
        internal static string DateText(DateTime d)
        {
            return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        static string DateLiteral(string token)
        {
            DateTime d;
            return DateTime.TryParse(token.Trim('#'), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? Quote(DateText(d)) : null;
        }

        /// <summary>따옴표 토큰의 내용.</summary>
        static string Unquote(string token)
        {
            string q = token.Substring(0, 1);
            return token.Substring(1, token.Length - 2).Replace(q + q, q);
        }

        /// <summary>
        /// Access SQL -> SQLite SQL: "문자열" -> '문자열', #날짜# -> '날짜', &amp; -> ||, True/False -> -1/0,
        /// LIKE 뒤 문자열의 * ? -> % _. [이름]은 SQLite도 받는다.
        /// </summary>
        internal static string ToSqlite(string sql)
        {
            string prev = "";
            return Token.Replace(sql, m =>
            {
                string v = m.Value, before = prev;
                prev = v;
                switch (v[0])
                {
                    case '"': case '\'':
                        string s = Unquote(v);
                        return Quote(Lookup.Same(before, "Like") ? s.Replace('*', '%').Replace('?', '_') : s);
                    case '#': return DateLiteral(v) ?? v;
                    case '&': return "||";
                }
                return Lookup.Same(v, "True") ? "-1" : Lookup.Same(v, "False") ? "0" : v;
            });
        }

        /// <summary>
        /// 필드의 ValidationRule(Access 문법)을 그 열에 대한 SQLite 식으로. 옮길 수 없는 규칙이면 null
        /// (그 규칙은 지키지 않는다). 예: "Between 1 And 100" -> ([F] BETWEEN 1 AND 100)
        /// </summary>
        internal static string RuleToSql(string rule, string column)
        {
            try
            {
                RuleParser p = new RuleParser(Token.Matches(rule).Cast<Match>().Select(m => m.Value).ToList(), "[" + column + "]");
                string e = p.Or();
                return p.AtEnd ? e : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>Or &lt; And &lt; Not &lt; (비교 | Between | In | Like | Is [Not] Null | ( 식 )).</summary>
        class RuleParser
        {
            readonly List<string> t;
            readonly string col;
            int pos;

            internal RuleParser(List<string> tokens, string column)
            {
                t = tokens;
                col = column;
            }

            internal bool AtEnd { get { return pos >= t.Count; } }

            bool Take(string word)
            {
                if (AtEnd || !Lookup.Same(t[pos], word)) return false;
                pos++;
                return true;
            }

            void Expect(string word)
            {
                if (!Take(word)) throw new FormatException();
            }

            internal string Or()
            {
                string l = And();
                while (Take("Or")) l = "(" + l + " OR " + And() + ")";
                return l;
            }

            string And()
            {
                string l = Not();
                while (Take("And")) l = "(" + l + " AND " + Not() + ")";
                return l;
            }

            string Not()
            {
                return Take("Not") ? "(NOT " + Not() + ")" : Primary();
            }

            string Primary()
            {
                if (Take("("))
                {
                    string e = Or();
                    Expect(")");
                    return e;
                }
                if (Take("Is"))
                {
                    bool not = Take("Not");
                    Expect("Null");
                    return "(" + col + (not ? " IS NOT NULL)" : " IS NULL)");
                }
                if (Take("Between"))
                {
                    string a = Value();
                    Expect("And");
                    return "(" + col + " BETWEEN " + a + " AND " + Value() + ")";
                }
                if (Take("In"))
                {
                    Expect("(");
                    List<string> items = new List<string> { Value() };
                    while (Take(",")) items.Add(Value());
                    Expect(")");
                    return "(" + col + " IN (" + string.Join(", ", items) + "))";
                }
                if (Take("Like"))
                {
                    // Access 와일드카드 * ? # [!..] -> 대소문자를 가리지 않는 GLOB
                    if (AtEnd || (t[pos][0] != '"' && t[pos][0] != '\'')) throw new FormatException();
                    string glob = Unquote(t[pos++]).Replace("#", "[0-9]").Replace("[!", "[^").ToUpperInvariant();
                    return "(upper(" + col + ") GLOB " + Quote(glob) + ")";
                }
                string op = new[] { "<=", ">=", "<>", "<", ">", "=" }.FirstOrDefault(Take) ?? "=";
                return "(" + col + " " + op + " " + Value() + ")";
            }

            string Value()
            {
                if (AtEnd) throw new FormatException();
                string v = t[pos++];
                switch (char.ToLowerInvariant(v[0]))
                {
                    case '"': case '\'': return Quote(Unquote(v));
                    case '[': return v;
                    case '#': return DateLiteral(v) ?? Fail();
                    case '-': return !AtEnd && char.IsDigit(t[pos][0]) ? "-" + t[pos++] : Fail();
                }
                if (char.IsDigit(v[0])) return v;
                switch (v.ToLowerInvariant())
                {
                    case "true": case "yes": return "-1";
                    case "false": case "no": return "0";
                    case "null": return "NULL";
                    case "date": Expect("("); Expect(")"); return "date('now','localtime')";
                    case "now": Expect("("); Expect(")"); return "datetime('now','localtime')";
                }
                return Fail();
            }

            static string Fail()
            {
                throw new FormatException();
            }
        }
    }
}
