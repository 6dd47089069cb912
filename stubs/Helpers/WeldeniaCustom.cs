// Stand-in for the author's helper library WeldeniaCustom: the Extension class (string distance
// and reading a NUL-terminated UTF-16 string). WeldeniaCustom.Window (the desktop) is in stubs/Desktop.
using System;
using System.IO;
using System.Text;

namespace WeldeniaCustom
{
    public static class Extension
    {
        /// <summary>a를 b로 바꾸는 데 드는 삽입, 삭제, 교체의 최소 횟수. null은 빈 문자열.</summary>
        public static int LevenshteinDistance(string a, string b)
        {
            a = a ?? "";
            b = b ?? "";
            int[] prev = new int[b.Length + 1], cur = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++)
                prev[j] = j;
            for (int i = 1; i <= a.Length; i++)
            {
                cur[0] = i;
                for (int j = 1; j <= b.Length; j++)
                    cur[j] = Math.Min(Math.Min(cur[j - 1], prev[j]) + 1, prev[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
                int[] t = prev; prev = cur; cur = t;
            }
            return prev[b.Length];
        }

        /// <summary>UTF-16LE 문자를 NUL 문자(또는 스트림 끝)까지 읽는다. NUL은 읽고 버린다.</summary>
        public static string ReadUnicodeString(this BinaryReader br)
        {
            StringBuilder sb = new StringBuilder();
            while (br.BaseStream.Position + 1 < br.BaseStream.Length)
            {
                char c = (char)br.ReadUInt16();
                if (c == '\0')
                    break;
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
