/*
 * Checks that a control exists on a named form or report in both the answer file (src) and the
 * user file (dest), and stores each found control's path in a static field for later checks to
 * compare. The answer control is looked up by name first, with caption as a fallback. The user
 * control is then looked up only by the method that worked for the answer. Problems in the answer
 * file raise InvalidCheckDataException and problems in the user file raise CheckException. The
 * catch below turns a CheckException into a false result, with its message as the comment.
 */
namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 폼이나 보고서에 컨트롤이 있는지 채점하는 클래스 (HasControl 조건).
    /// 찾은 컨트롤의 경로("FORMS!폼!컨트롤" / "REPORTS!보고서!컨트롤")를 저장해 두면
    /// 뒤따르는 ActionCheckFoundControl*Object가 그 컨트롤을 비교한다.
    /// </summary>
    internal class HasControlObject : ICheckObject
    {
        #region 예외 메시지 정의
        private const string EXCEPTION_MSG_INVALID_KIND = "개체 종류가 잘못됐습니다. FORMS 또는 REPORTS여야 합니다.\r\n잘못된 종류:{0}";
        private const string EXCEPTION_MSG_NO_SOURCE_DOCUMENT = "정답 파일에 {0} {1} 없습니다. 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "정답 파일의 {0} {1}에 {2} 컨트롤이 없습니다. 컨트롤 이름이나 캡션을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_DOCUMENT = "'{0}' {1} 없습니다.";
        private const string EXCEPTION_MSG_NO_CONTROL = "'{0}' {1}에 '{2}' 컨트롤이 없습니다.";
        private const string EXCEPTION_MSG_NO_CONTROL_CAPTION = "'{0}' {1}에 캡션이 '{2}'인 컨트롤이 없습니다.";
        #endregion

        /// <summary>정답 파일에서 찾은 컨트롤의 경로. 찾지 못했으면 null.</summary>
        public static string FoundSourceControlName;
        /// <summary>사용자 파일에서 찾은 컨트롤의 경로. 찾지 못했으면 null.</summary>
        public static string FoundTargetControlName;

        /// <summary>
        /// 인자의 정보:
        /// args[0]: "FORMS" 또는 "REPORTS"
        /// args[1]: 폼 또는 보고서의 이름
        /// args[2]: 컨트롤의 이름 또는 캡션 (이름으로 먼저 찾고, 없으면 캡션으로 찾는다. 사용자 파일은 정답에서 찾은 방법으로 찾는다.)
        /// </summary>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // This throws before the static paths are reset, so they keep the values left by the
            // previous check.
            if (args.Length < 3)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string kind = args[0];
            string documentName = args[1];
            string key = args[2];

            // Reset first, so any failure below leaves a path null rather than holding one from an
            // earlier check.
            FoundSourceControlName = null;
            FoundTargetControlName = null;

            try
            {
                ACMDocument srcDocument, destDocument;
                string label, subject;
                // kind must equal "FORMS" or "REPORTS" exactly, including case.
                switch (kind)
                {
                    case "FORMS":
                        srcDocument = src.GetForm(documentName);
                        destDocument = dest.GetForm(documentName);
                        label = "폼";
                        subject = "폼이";
                        break;
                    case "REPORTS":
                        srcDocument = src.GetReport(documentName);
                        destDocument = dest.GetReport(documentName);
                        label = "보고서";
                        subject = "보고서가";
                        break;
                    default:
                        throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_INVALID_KIND, kind));
                }

                /* 정답 파일 */
                if (srcDocument == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_DOCUMENT, documentName, subject));

                bool byCaption = false;
                ACMControl srcControl = srcDocument.GetControl(key);
                if (srcControl == null)
                {
                    srcControl = srcDocument.GetControlByCaption(key);
                    // This is set even when the caption lookup also fails, but in that case the
                    // throw just below ends the check.
                    byCaption = true;
                }
                if (srcControl == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, documentName, label, key));

                // The stored path uses the control's actual name, not key. For example, on form
                // Orders, a control found by caption "Total" and named txtTotal gives
                // "FORMS!Orders!txtTotal". The path is stored before the user file is examined, so
                // a failed user check still leaves the answer path set.
                FoundSourceControlName = kind + "!" + documentName + "!" + srcControl.Name;

                /* 사용자 파일 */
                if (destDocument == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_DOCUMENT, documentName, subject));

                ACMControl destControl = byCaption ? destDocument.GetControlByCaption(key) : destDocument.GetControl(key);
                if (destControl == null)
                    throw new CheckException(string.Format(byCaption ? EXCEPTION_MSG_NO_CONTROL_CAPTION : EXCEPTION_MSG_NO_CONTROL, documentName, label, key));

                FoundTargetControlName = kind + "!" + documentName + "!" + destControl.Name;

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
