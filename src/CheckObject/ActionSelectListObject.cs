using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 폼에 있는 콤보 상자나 목록 상자에서 해당 항목을 선택하는 시나리오 액션에 대한 채점을 수행하는 클래스
    /// </summary>
    class ActionSelectListObject : ICheckObject
    {
        #region 예외 메시지 정의
        /// <summary>
        /// Answer-file problems raise InvalidCheckDataException, which this method does not catch,
        /// so a broken scenario reaches the caller instead of being graded as a wrong answer.
        /// </summary>
        private const string EXCEPTION_MSG_NO_SOURCE_FORM = "{0} 폼이 정답 파일에 없습니다. 폼 이름을 제대로 입력했는지 확인해보시기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "{0} 폼의 {1} 컨트롤이 정답 파일에 없습니다. 컨트롤의 이름을 제대로 입력했는지 확인해보시기 바랍니다.";
        private const string EXCEPTION_MSG_NO_FORM = "'{0}' 폼이 없습니다.";
        /// <summary>
        /// Learner-file problems raise CheckException, which is caught below and returned as false
        /// with this message.
        /// </summary>
        private const string EXCEPTION_MSG_NO_CONTROL = "'{0}' 폼에 '{1}' 컨트롤이 없습니다.";
        #endregion

        /// <summary>
        /// 채점 정보(ScenarioItem)에 지정된 인자들의 조합(args[])이 올바르게 구성되었는지 확인한다.
        /// 인자의 정보:
        /// args[0]: 폼의 이름
        /// args[1]: 컨트롤의 이름
        /// args[2]: 선택한 항목 이름
        /// </summary>
        /// <param name="src">정답 액세스 파일의 ACMFile 개체</param>
        /// <param name="dest">사용자 액세스 파일의 ACMFile 개체</param>
        /// <param name="args">채점을 위해 전달된 인자 값들</param>
        /// <param name="comment">채점 결과에 대한 설명을 담을 string. 성공이면 string.Empty, 실패면 구체적인 메시지</param>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // This is checked before the try block, so a short argument list always surfaces as an
            // exception, never as a false result.
            if (args.Length < 3)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string formName = args[0];
            string controlName = args[1];
            string itemValue = args[2];

            try
            {
                ACMForm srcForm = src.GetForm(formName);
                if (srcForm == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FORM, formName));

                ACMForm destForm = dest.GetForm(formName);
                if (destForm == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_FORM, formName));

                ACMControl srcControl = srcForm.GetControl(controlName);
                if (srcControl == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, formName, controlName));

                ACMControl destControl = destForm.GetControl(controlName);
                if (destControl == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_CONTROL, formName, controlName));

                /* 정답 파일의 액션 수행 */
                srcControl.SelectItem(itemValue);

                /* 사용자 파일의 액션 수행 */
                destControl.SelectItem(itemValue);

                /* 모든 액션 수행 성공 */
                comment = string.Empty;
                // Both selections ran on the answer file first, then the learner's file; an
                // exception from SelectItem that is not a CheckException is not caught here.
                return true;
            }
            catch (CheckException e)
            {
                comment = e.Message;
                return false;
            }
        }
    }
}
