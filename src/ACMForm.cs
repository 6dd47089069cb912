using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Access;
using AccessCM2007.CheckObject;
using Check;

namespace AccessCM2007
{
    /// <summary>
    /// 폼 하나. 속성과 컨트롤은 ACMFile이 디자인 보기로 열었을 때 읽어 두고,
    /// 채점 중에는 OpenForm으로 다시 열어 열린 폼(GetDynamicForm, GetForm)을 다룬다.
    /// </summary>
    internal class ACMForm : ACMDocument
    {
        /// <summary>보기 이름 -> 폼을 열 보기</summary>
        static readonly Dictionary<string, AcFormView> Views = new Dictionary<string, AcFormView> {
            { "폼 보기", AcFormView.acNormal }, { "디자인 보기", AcFormView.acDesign }, { "데이터시트 보기", AcFormView.acFormDS },
            { "레이아웃 보기", AcFormView.acFormLayout }, { "인쇄 미리 보기", AcFormView.acPreview },
            { "피벗 테이블 보기", AcFormView.acFormPivotTable }, { "피벗 차트 보기", AcFormView.acFormPivotChart } };

        public ACMForm(Form form, ProgressItem item)
            : base(form, form.Application, form.Name, form.Controls, false, item)
        {
        }

        /// <summary>폼이 (어느 보기로든) 열려 있는지</summary>
        public bool IsFormOpen { get { return GetOpenObject() != null; } }

        internal override object GetOpenObject()
        {
            try
            {
                foreach (Form form in Application.Forms)
                    if (form.Name == Name)
                        return form;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 폼을 view 보기("폼 보기", "디자인 보기", "데이터시트 보기", "레이아웃 보기", "인쇄 미리 보기", "피벗 테이블 보기", "피벗 차트 보기")로 연다.
        /// 그 밖의 이름은 InvalidCheckDataException.
        /// </summary>
        public void OpenForm(string view)
        {
            AcFormView formView;
            if (view == null || !Views.TryGetValue(view, out formView))
                throw new InvalidCheckDataException(string.Format("'{0}' 보기로는 폼을 열 수 없습니다.", view));

            Application.DoCmd.OpenForm(Name, formView, Type.Missing, Type.Missing,
                AcFormOpenDataMode.acFormPropertySettings, AcWindowMode.acWindowNormal, Type.Missing);
        }

        /// <summary>열린 폼의 속성을 읽는 개체. 폼이 열려 있지 않으면 null.</summary>
        public ACMDynamicForm GetDynamicForm()
        {
            return IsFormOpen ? new ACMDynamicForm(this) : null;
        }

        /// <summary>열린 액세스 폼. 폼이 열려 있지 않으면 CheckException.</summary>
        public Form GetForm()
        {
            Form form = GetOpenObject() as Form;
            if (form == null)
                throw new CheckException(string.Format("'{0}' 폼이 열려 있지 않습니다.", Name));
            return form;
        }
    }
}
