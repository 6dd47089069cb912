// Stand-in for the author's diff library PlumberryCustom: Difference.Diff (token LCS diff into
// edit scripts) and Patternizer.Patternize (the edit scripts as patterns over the second sequence,
// last first), in the smallest form that IsEqualQueryObject.Diff can use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlumberryCustom
{
    public enum PatternType { Insert, InsertEnd, Remove, RemoveEnd, Replace, ReplaceEndToInsert, ReplaceEndToRemove }

    public static class Difference
    {
        /// <summary>a[SourceIndex..+SourceLength]가 b[DestIndex..+DestLength]로 바뀌는 구간 하나(같지 않은 토큰의 최대 구간).</summary>
        public class EditScript
        {
            public int SourceIndex, SourceLength, DestIndex, DestLength;
        }

        /// <summary>a -> b의 바뀐 구간들(앞에서부터). offset: 지워지거나 더해진 토큰 수(0이면 같다).</summary>
        public static EditScript[] Diff(string[] a, string[] b, out uint offset)
        {
            int n = a.Length, m = b.Length;
            int[,] lcs = new int[n + 1, m + 1];
            for (int i = n - 1; i >= 0; i--)
                for (int j = m - 1; j >= 0; j--)
                    lcs[i, j] = a[i] == b[j] ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

            List<EditScript> list = new List<EditScript>();
            EditScript cur = null;
            int x = 0, y = 0;
            offset = 0;
            while (x < n || y < m)
            {
                if (x < n && y < m && a[x] == b[y])
                {
                    cur = null;
                    x++; y++;
                    continue;
                }
                if (cur == null)
                    list.Add(cur = new EditScript { SourceIndex = x, DestIndex = y });
                if (y >= m || (x < n && lcs[x + 1, y] >= lcs[x, y + 1]))
                {
                    cur.SourceLength++; x++;
                }
                else
                {
                    cur.DestLength++; y++;
                }
                offset++;
            }
            return list.ToArray();
        }
    }

    /// <summary>b 위의 바뀐 구간 하나. MinIndex..MaxIndex: b에서 바뀐 토큰(지움만 있으면 비어 있다).</summary>
    public class Pattern
    {
        public PatternType Type;
        /// <summary>공백이 아닌 토큰이 바뀌었다.</summary>
        public bool HasInvalid;
        public int MaxIndex, MinIndex;
        /// <summary>구간 앞의 b 위치(= MinIndex - 1) 또는 구간의 마지막(= MaxIndex).</summary>
        public int Position;
        /// <summary>a에서 빠진 토큰을 이은 것.</summary>
        public string RemoveValue;
    }

    public static class Patternizer
    {
        /// <summary>편집 스크립트를 뒤에서부터의 패턴으로.</summary>
        public static Pattern[] Patternize(string[] a, string[] b, Difference.EditScript[] es)
        {
            return es.Reverse().Select(e =>
            {
                bool end = e.DestIndex + e.DestLength >= b.Length;
                PatternType type = e.DestLength == 0 ? (end ? PatternType.RemoveEnd : PatternType.Remove)
                    : e.SourceLength == 0 ? (end ? PatternType.InsertEnd : PatternType.Insert)
                    : !end ? PatternType.Replace
                    : e.DestLength > e.SourceLength ? PatternType.ReplaceEndToInsert : PatternType.ReplaceEndToRemove;
                IEnumerable<string> changed = a.Skip(e.SourceIndex).Take(e.SourceLength).Concat(b.Skip(e.DestIndex).Take(e.DestLength));
                return new Pattern
                {
                    Type = type,
                    HasInvalid = changed.Any(t => !string.IsNullOrWhiteSpace(t)),
                    MinIndex = e.DestIndex,
                    MaxIndex = e.DestIndex + e.DestLength - 1,
                    Position = e.DestLength == 0 ? e.DestIndex - 1 : e.DestIndex + e.DestLength - 1,
                    RemoveValue = string.Concat(a.Skip(e.SourceIndex).Take(e.SourceLength)),
                };
            }).ToArray();
        }
    }
}
