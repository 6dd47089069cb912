/*
 * Opens the same named form in both the answer file and the examinee's file as a scenario step,
 * passing a view argument through to ACMForm.OpenForm unchanged. The answer form is looked up
 * first, so a missing answer form is reported as bad grading data rather than as an examinee
 * fault.
 */
using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject
{
    class ActionFormOpenObject : ICheckObject
    {
        private const string EXCEPTION_MSG_NO_SOURCE_FORM = "{0} 폼이 정답 파일에 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_FORM = "'{0}' 폼이 없습니다.";
        private const string EXCEPTION_MSG_FORM_PROPERTY_INVALID = "{0} 폼의 속성이 제대로 설정되지 않아 채점을 진행할 수 없습니다.";

        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // args[0] is the form name, used in both files, and args[1] is the view value handed
            // to OpenForm.
            if (args.Length < 2)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string formName = args[0];
            string changeView = args[1];

            try
            {
                ACMForm srcForm = src.GetForm(formName);
                if (srcForm == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FORM, formName));

                ACMForm destForm = dest.GetForm(formName);
                if (destForm == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_FORM, formName));

                // The answer form is opened before the examinee's form.
                srcForm.OpenForm(changeView);
                destForm.OpenForm(changeView);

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
