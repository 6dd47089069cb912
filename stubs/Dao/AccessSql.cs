// Stand-in for the Jet/ACE validation-rule syntax: turns field validation rules (Access syntax)
// into SQLite CHECK expressions for the in-memory database behind the stand-in DAO. The SQL the
// code runs needs no translation and goes to SQLite as it is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIn
{
    internal static class AccessSql
    {
        // "문자열" | 숫자 | 단어 | 두 글자 비교 | 그 밖의 한 글자
        static readonly Regex Token = new Regex(@"""(?:[^""]|"""")*""|\d+(?:\.\d+)?|\w+|<=|>=|<>|\S");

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

        /// <summary>Or &lt; And &lt; Not &lt; (비교 | Between | In | Like | Is [Not] Null). 값은 "문자열"과 숫자.</summary>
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
                // Access 와일드카드 * ? -> 대소문자를 가리지 않는 GLOB
                if (Take("Like"))
                    return "(upper(" + col + ") GLOB " + Value().ToUpperInvariant() + ")";
                string op = new[] { "<=", ">=", "<>", "<", ">", "=" }.FirstOrDefault(Take) ?? "=";
                return "(" + col + " " + op + " " + Value() + ")";
            }

            /// <summary>"문자열" -> '문자열', 숫자는 그대로.</summary>
            string Value()
            {
                if (AtEnd) throw new FormatException();
                string v = t[pos++];
                if (v[0] == '"')
                    return "'" + v.Substring(1, v.Length - 2).Replace("\"\"", "\"").Replace("'", "''") + "'";
                if (char.IsDigit(v[0]))
                    return v;
                throw new FormatException();
            }
        }
    }
}
