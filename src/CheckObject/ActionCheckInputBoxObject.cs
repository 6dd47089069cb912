/*
 * Grades an input box raised during a scenario. It expects CMEXT.FindInputBoxes to return two
 * boxes: index 0 for the answer file, whose caption and message are used as the expected values,
 * and index 1 for the examinee. Optionally it compares their message text, allowing small
 * differences, and their titles exactly. When both pass, it types the same value into each box and
 * confirms them, so the scenario can continue in both files.
 */
using WeldeniaCustom;
using Check;
using System;

namespace AccessCM2007.CheckObject
{
    class ActionCheckInputBoxObject : ICheckObject
    {
        private const string EXCEPTION_MSG_INVALID_TEXT = "입력 상자의 내용('{0}')이 정답('{1}')과 다릅니다.";
        private const string EXCEPTION_MSG_INVALID_TITLE = "입력 상자의 타이틀('{0}')이 정답('{1}')과 다릅니다.";

        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // args[0] and args[1] are boolean switches for the text and title checks, and args[2]
            // is the value entered into both boxes.
            if (args.Length < 3)
                throw new InvalidCheckDataException("인자의 개수가 잘못됐습니다.");

            bool isCheckText = Convert.ToBoolean(args[0]);
            bool isCheckTitle = Convert.ToBoolean(args[1]);
            string inputValue = args[2];

            try
            {
                IInputBox[] inputBoxes = CMEXT.FindInputBoxes();
                if (inputBoxes == null)
                    throw new CheckException("입력 상자가 표시되지 않습니다.");
                // A single box means only one file raised it. That box is cancelled, so it does
                // not stay open before the failure is reported.
                if (inputBoxes.Length == 1)
                {
                    inputBoxes[0].Cancel();
                    throw new CheckException("입력 상자가 표시되지 않습니다.");
                }

                if (isCheckText)
                {
                    string src_message = inputBoxes[0].Message.Trim();
                    string dest_message = inputBoxes[1].Message.Trim();
                    // Messages are trimmed first, then must have equal length and an edit distance
                    // of at most 2. For example, two 10-character messages differing in 3
                    // positions fail, and so does any pair whose lengths differ by one.
                    if (src_message.Length != dest_message.Length || Extension.LevenshteinDistance(src_message, dest_message) > 2)
                    {
                        // Both boxes are closed before failing, so neither is left open.
                        inputBoxes[0].Close();
                        inputBoxes[1].Close();
                        throw new CheckException(string.Format(EXCEPTION_MSG_INVALID_TEXT, dest_message, src_message));
                    }
                }
                   
                if (isCheckTitle)
                {
                    string src_title = inputBoxes[0].Caption;
                    string dest_title = inputBoxes[1].Caption;
                    if (src_title != dest_title)
                    {
                        inputBoxes[0].Close();
                        inputBoxes[1].Close();
                        throw new CheckException(string.Format(EXCEPTION_MSG_INVALID_TITLE, dest_title, src_title));
                    }
                }

                // Both boxes receive the same value, answer first, so each file continues with
                // identical input.
                inputBoxes[0].Value = inputValue;
                inputBoxes[0].OK();
                inputBoxes[1].Value = inputValue;
                inputBoxes[1].OK();

                comment = string.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                comment = ex.Message;
                return false;
            }
        }
    }
}
