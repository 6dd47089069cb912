/*
 * Runs one event of a named form control, first in the answer file and then in the learner's file.
 * The answer pass must succeed, and any problem there raises InvalidCheckDataException. In the
 * learner pass, a missing form, control or event text, or an error while running, becomes a
 * CheckException and a false result. A GotFocus event is triggered by setting focus on the
 * control. Other events are triggered by reading the event property's text from ACMControl by
 * reflection and passing it to AccessCM.RunEvent together with the form's module. The two passes
 * share only argSuffix, which is computed once from the event name.
 */
using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject
{
    class ActionRunControlEventObject : ICheckObject
    {
        #region 예외 메시지 정의
        private const string EXCEPTION_MSG_NO_SOURCE_FORM = "정답 파일에 {0} 폼이 없습니다. 폼 이름을 제대로 입력했는지 확인하기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "정답 파일에 {0} 폼에 {1} 컨트롤이 없습니다. 컨트롤 이름을 제대로 입력했는지 확인하기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_EVENT = "정답 파일에 {0} 폼의 {1} 컨트롤에 {2} 이벤트가 없습니다. 이벤트를 제대로 선택했는지 확인하기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_FORM_OPEN = "이 시나리오 액션은 폼이 열린 상태에서만 사용할 수 있습니다. 채점 내용을 수정해야 합니다.";
        private const string EXCEPTION_MSG_NO_FORM = "{0} 폼이 없습니다.";
        private const string EXCEPTION_MSG_NO_CONTROL = "{0} 폼에 {1} 컨트롤이 없습니다.";
        private const string EXCEPTION_MSG_NO_EVENT = "{0} 컨트롤의 {1} 이벤트가 작성되지 않았습니다.";
        private const string EXCEPTION_MSG_SOURCE_EVENT_ERROR = "정답 파일의 {0} 컨트롤의 {1} 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: {2}";
        private const string EXCEPTION_MSG_EVENT_ERROR = "{0} 컨트롤의 {1} 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: {2}";
        #endregion

        /// <summary>
        /// 채점 정보(ScenarioItem)에 지정된 인자들의 조합(args[])이 올바르게 구성되었는지 확인한다.
        /// 인자의 정보:
        /// args[0]: 폼의 이름
        /// args[1]: 컨트롤의 이름
        /// args[2]: 컨트롤의 이벤트
        /// </summary>
        /// <param name="src">정답 액세스 파일의 ACMFile 개체</param>
        /// <param name="dest">사용자 액세스 파일의 ACMFile 개체</param>
        /// <param name="args">채점을 위해 전달된 인자 값들</param>
        /// <param name="comment">채점 결과에 대한 설명을 담을 string. 성공이면 string.Empty, 실패면 구체적인 메시지</param>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // The method needs the form name, the control name and the event property name; any
            // extra entries are ignored.
            if (args.Length < 3)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string formName = args[0];
            string controlName = args[1];
            // controlEvent is used both as a switch key and as the name of an ACMControl property
            // read by reflection.
            string controlEvent = args[2];

            try
            {
                string error = string.Empty;

                // For BeforeUpdate, OnExit and OnDblClick, "(0)" is appended to the event text
                // before it is run. For example, event text "X" becomes "X(0)" unless
                // AccessCM.IsNotEventProcedure flags it.
                string argSuffix = string.Empty;
                switch (controlEvent)
                {
                    case "BeforeUpdate":
                    case "OnExit":
                    case "OnDblClick":
                        argSuffix = "(0)";
                        break;
                }

                /* 정답 파일에서 이벤트를 수행합니다. */
                ACMForm srcForm = src.GetForm(formName);
                if (srcForm == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FORM, formName));
                // Only the answer form must already be open; the learner form's open state is not
                // checked here.
                if (!srcForm.IsFormOpen)
                    throw new InvalidCheckDataException(EXCEPTION_MSG_NO_SOURCE_FORM_OPEN);

                ACMControl srcControl = srcForm.GetControl(controlName);
                if (srcControl == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, formName, controlName));

                switch (controlEvent)
                {
                    case "OnGotFocus":
                        // SetFocus runs through AccessCM.RunBlockOnThread on the answer
                        // Application. A true return is treated as failure, with error holding the
                        // reason.
                        if (AccessCM.RunBlockOnThread(src.Application, out error, () => { srcControl.SetFocus(); }))
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_SOURCE_EVENT_ERROR, controlName, controlEvent, error));
                        break;
                    default:
                        // An empty or missing event property in the answer control means the
                        // grading data names an event that the answer does not define.
                        string cevent = typeof(ACMControl).GetProperty(controlEvent).GetValue(srcControl, null) as string;
                        if (string.IsNullOrEmpty(cevent))
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_EVENT, formName, controlName, controlEvent));
                        // The answer's setting decides the suffix for the answer pass only; the
                        // learner pass below decides it from its own setting.
                        string srcArgSuffix = argSuffix;
                        // The suffix is dropped only for this pass when the answer's event text is
                        // flagged by IsNotEventProcedure. argSuffix is left unchanged for the
                        // learner pass.
                        if (AccessCM.IsNotEventProcedure(cevent)) srcArgSuffix = string.Empty;
                        Microsoft.Office.Interop.Access.Module formModule = srcForm.GetForm().Module;
                        // The form is selected in Access before its module's event text is run,
                        // both here and in the learner pass.
                        src.Application.DoCmd.SelectObject(AcObjectType.acForm, formName);
                        // As with RunBlockOnThread, a true return from RunEvent means the run
                        // failed, and error carries the message shown in the exception.
                        if (AccessCM.RunEvent(src.Application, formModule, (cevent + srcArgSuffix), out error))
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_SOURCE_EVENT_ERROR, controlName, controlEvent, error));
                        break;
                }

                /* 사용자 파일에서 이벤트를 수행합니다. */
                ACMForm destForm = dest.GetForm(formName);
                if (destForm == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_FORM, formName));

                ACMControl destControl = destForm.GetControl(controlName);
                if (destControl == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_CONTROL, formName, controlName));

                switch (controlEvent)
                {
                    case "OnGotFocus":
                        if (AccessCM.RunBlockOnThread(dest.Application, out error, () => { destControl.SetFocus(); }))
                            throw new CheckException(string.Format(EXCEPTION_MSG_EVENT_ERROR, controlName, controlEvent, error));
                        break;
                    default:
                        // A learner control whose event property is empty fails with a message
                        // saying the event was not written.
                        string cevent = typeof(ACMControl).GetProperty(controlEvent).GetValue(destControl, null) as string;
                        if (string.IsNullOrEmpty(cevent))
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_EVENT, controlName, controlEvent));
                        // This changes the shared argSuffix directly, which is safe because the
                        // answer pass has already finished using it.
                        if (AccessCM.IsNotEventProcedure(cevent)) argSuffix = string.Empty;
                        Microsoft.Office.Interop.Access.Module formModule = destForm.GetForm().Module;
                        dest.Application.DoCmd.SelectObject(AcObjectType.acForm, formName);
                        // A true return from RunEvent fails the learner, with the run's error text
                        // in the comment.
                        if (AccessCM.RunEvent(dest.Application, formModule, (cevent + argSuffix), out error))
                            throw new CheckException(string.Format(EXCEPTION_MSG_EVENT_ERROR, controlName, controlEvent, error));
                        break;
                }

                /* 모든 액션 수행 성공 */
                comment = string.Empty;
                // This point is reached when both passes ran without error; no state after the
                // event is compared here.
                return true;
            }
            catch (CheckException e)
            {
                // A CheckException from either pass becomes the comment, and control falls through
                // to return false.
                comment = e.Message;
            }
            return false;
        }
    }
}
