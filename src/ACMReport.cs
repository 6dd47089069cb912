using System;
using Microsoft.Office.Interop.Access;
using Check;

namespace AccessCM2007
{
    /// <summary>
    /// 보고서 하나. 속성과 컨트롤은 ACMFile이 디자인 보기로 열었을 때 읽어 둔다.
    /// 속성 이름은 폼과 같다(IsEqualReportObject.PropNames).
    /// </summary>
    internal class ACMReport : ACMDocument
    {
        public ACMReport(Report report, ProgressItem item)
            : base(report, report.Application, report.Name, report.Controls, true, item)
        {
        }

        /// <summary>보고서가 (어느 보기로든) 열려 있는지</summary>
        public bool IsReportOpen { get { return GetOpenObject() != null; } }

        internal override object GetOpenObject()
        {
            try
            {
                foreach (Report report in Application.Reports)
                    if (report.Name == Name)
                        return report;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>열린 보고서의 속성을 읽는 개체. 보고서가 열려 있지 않으면 null.</summary>
        public ACMDynamicReport GetDynamicReport()
        {
            return IsReportOpen ? new ACMDynamicReport(this) : null;
        }
    }
}
