// AccessCM 예제: 정답 세트로 액세스 파일 하나를 채점하고 진행 상황과 결과 트리를 출력한다.
//   폴더:     AccessCM.Example.exe <files.access.lst가 있는 폴더> <채점할 파일>
//   묶음 파일: AccessCM.Example.exe <묶음 파일> <해독 암호> <파일 암호> <채점할 파일>   (암호가 없으면 "")
using System;
using System.IO;
using AccessCM2007;
using Check;

namespace AccessCMExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 4)
            {
                Console.Error.WriteLine("사용법: <정답 폴더> <파일> | <묶음 파일> <해독 암호> <파일 암호> <파일>");
                return 2;
            }

            // AccessCM은 경로에 "\\"를 붙여 쓰므로 절대 경로로 넘긴다 (Mono의 MONO_IOMAP은 절대 경로만 바꾼다)
            string source = Path.GetFullPath(args[0]), file = Path.GetFullPath(args[args.Length - 1]);
            try
            {
                using (AccessCM cm = args.Length == 2 ? new AccessCM(source) : new AccessCM(source, args[1], args[2]))
                {
                    CheckResultItem result = cm.Check(file, (item, percent, message, depth) =>
                    {
                        if (message != null)
                            Console.WriteLine("[{0,3:0}%] {1}", percent * 100, message);
                    });

                    Console.WriteLine();
                    Print(result, 0);
                }
                return 0;
            }
            catch (InCheckingException ex)
            {
                Exception inner = ex.InnerException ?? ex;
                Console.Error.WriteLine("채점 실패: " + inner.Message);
                if (inner.Data.Contains("CheckItem"))
                    Console.Error.WriteLine("채점 항목: " + inner.Data["CheckItem"]);
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("오류: " + ex.Message);
                return 1;
            }
        }

        static void Print(CheckResultItem item, int depth)
        {
            string state = item.IsError ? "오류" : item.IsWarning ? "경고" : item.IsCorrect ? "정답" : "오답";
            string line = string.Format("{0}{1}  {2}점  {3}", new string(' ', depth * 2), item.Name, item.Score, state);
            if (!string.IsNullOrEmpty(item.Description))
                line += "  " + item.Description.Replace("\r\n", " / ");
            Console.WriteLine(line);

            foreach (CheckResultItem child in item.Children)
                Print(child, depth + 1);
        }
    }
}
