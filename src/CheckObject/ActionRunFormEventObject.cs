/*
 * Runs one event of an already-open form, first in the answer file and then in the examinee's
 * file, as a scenario step. OnGotFocus is simulated by calling SetFocus on the dynamic form
 * through AccessCM.RunBlockOnThread. For other events, the event property is read from
 * ACMDynamicForm by reflection and executed through AccessCM.RunEvent in the form's module. Both
 * helpers signal an error by returning true and filling errorMsg. Any failure on the answer side
 * is reported as bad grading data.
 */
using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject
{
    class ActionRunFormEventObject : ICheckObject
    {
        private const string EXCEPTION_MSG_NO_SOURCE_FORM = "정답 파일에 {0} 폼이 없습니다. 폼 이름을 제대로 입력했는지 확인하기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_EVENT = "정답 파일에 {0} 폼에 {1} 이벤트가 없습니다. 이벤트를 제대로 선택했는지 확인하기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_FORM_OPEN = "이 시나리오 액션은 폼이 열린 상태에서만 사용할 수 있습니다. 채점 내용을 수정해야 합니다.";

        private const string EXCEPTION_MSG_NO_FORM = "{0} 폼이 없습니다.";
        private const string EXCEPTION_MSG_NO_OPEN_FORM = "'{0}' 폼이 열리지 않았습니다.";
        private const string EXCEPTION_MSG_NO_EVENT = "{0} 폼의 {1} 이벤트가 작성되지 않았습니다.";
        private const string EXCEPTION_MSG_SOURCE_EVENT_ERROR = "정답 파일의 {0} 폼의 {1} 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: {2}";
        private const string EXCEPTION_MSG_EVENT_ERROR = "{0} 폼의 {1} 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: {2}";

        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // args[0] is the form name, shared by both files, and args[1] is the event name. For
            // events other than OnGotFocus, the event name must also be a property name of
            // ACMDynamicForm.
            if (args.Length < 2)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string formName = args[0];
            string eventName = args[1];

            try
            {
                string errorMsg = string.Empty;
                string argSuffix = string.Empty;
                // These three events get the suffix "(0)" appended to the procedure text before it
                // runs, so a value "X" is run as "X(0)".
                switch (eventName)
                {
                    case "BeforeUpdate":
                    case "OnExit":
                    case "OnDblClick":
                        argSuffix = "(0)";
                        break;
                }

                ACMForm srcForm = src.GetForm(formName);
                if (srcForm == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FORM, formName));
                // The answer form must already be open, for example from an earlier form-open
                // step. Otherwise the scenario itself is wrong.
                if (!srcForm.IsFormOpen)
                    throw new InvalidCheckDataException(EXCEPTION_MSG_NO_SOURCE_FORM_OPEN);

                ACMDynamicForm srcDynForm = srcForm.GetDynamicForm();
                switch (eventName)
                {
                    case "OnGotFocus":
                        if (AccessCM.RunBlockOnThread(src.Application, out errorMsg,
                            () =>
                            {
                                srcDynForm.SetFocus();
                            }))
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_SOURCE_EVENT_ERROR, formName, eventName, errorMsg));
                        break;
                    default:
                        // Type.GetProperty(eventName) returns null for an unknown event name, so
                        // eventName must match an ACMDynamicForm property exactly.
                        string src_eventProcStr = typeof(ACMDynamicForm).GetProperty(eventName).GetValue(srcDynForm, null) as string;
                        if (string.IsNullOrEmpty(src_eventProcStr))
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_EVENT, formName, eventName));

                        // The answer's setting decides the suffix for the answer call only; the
                        // examinee call below decides it from its own setting.
                        string srcArgSuffix = argSuffix;
                        if (AccessCM.IsNotEventProcedure(src_eventProcStr))
                            srcArgSuffix = string.Empty;

                        Module srcModule = srcForm.GetForm().Module;
                        // The form is selected in that Access instance immediately before the
                        // procedure runs. The same is done for the examinee's file below.
                        src.Application.DoCmd.SelectObject(AcObjectType.acForm, formName);
                        if (AccessCM.RunEvent(src.Application, srcModule, src_eventProcStr + srcArgSuffix, out errorMsg))
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_SOURCE_EVENT_ERROR, formName, eventName, errorMsg));
                        break;
                }

                // The examinee's form is examined only after the answer event has run
                // successfully.
                ACMForm destForm = dest.GetForm(formName);
                if (destForm == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_FORM, formName));
                if (!destForm.IsFormOpen)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_OPEN_FORM, formName));

                ACMDynamicForm destDynForm = destForm.GetDynamicForm();
                switch (eventName)
                {
                    case "OnGotFocus":
                        if (AccessCM.RunBlockOnThread(dest.Application, out errorMsg,
                            () =>
                            {
                                destDynForm.SetFocus();
                            }))
                            throw new CheckException(string.Format(EXCEPTION_MSG_EVENT_ERROR, formName, eventName, errorMsg));
                        break;
                    default:
                        string dest_eventProcStr = typeof(ACMDynamicForm).GetProperty(eventName).GetValue(destDynForm, null) as string;
                        if (string.IsNullOrEmpty(dest_eventProcStr))
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_EVENT, formName, eventName));

                        // Changing argSuffix here is safe because this is its last use.
                        if (AccessCM.IsNotEventProcedure(dest_eventProcStr))
                            argSuffix = string.Empty;

                        Module destModule = destForm.GetForm().Module;
                        dest.Application.DoCmd.SelectObject(AcObjectType.acForm, formName);
                        if (AccessCM.RunEvent(dest.Application, destModule, dest_eventProcStr + argSuffix, out errorMsg))
                            throw new CheckException(string.Format(EXCEPTION_MSG_EVENT_ERROR, formName, eventName, errorMsg));
                        break;
                }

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
