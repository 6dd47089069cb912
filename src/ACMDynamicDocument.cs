using System;
using System.Collections.Generic;

namespace AccessCM2007
{
    /// <summary>
    /// 열려 있는 폼 또는 보고서. 속성을 그때그때 열린 개체에서 읽는다 (닫혀 있으면 모두 null).
    /// </summary>
    internal abstract class ACMDynamicDocument : ACMFormProperties
    {
        readonly ACMDocument owner;

        protected ACMDynamicDocument(ACMDocument owner)
        {
            this.owner = owner;
        }

        protected override object Live { get { return owner.GetOpenObject(); } }

        /// <summary>현재 보기 ("폼 보기", "디자인 보기", "데이터시트 보기" ...)</summary>
        public string CurrentView
        {
            get
            {
                return Member(o =>
                {
                    int view = (int)o.CurrentView;
                    return (view >= 0 && view < ACMProperty.ViewNames.Length) ? ACMProperty.ViewNames[view] : view.ToString();
                });
            }
        }

        /// <summary>현재 레코드 번호</summary>
        public string CurrentRecord { get { return Member(o => Convert.ToString(o.CurrentRecord)); } }
        /// <summary>레코드 개수</summary>
        public string RecordCount { get { return Member(o => Convert.ToString(o.RecordCount)); } }

        #region 이벤트 (AccessCM.GetPropertyEvent: "Form_Load", "Report_Open" 등)
        public string OnLoad => P();
        public string OnOpen => P();
        public string OnCurrent => P();
        public string OnClick => P();
        public string OnDblClick => P();
        public string BeforeUpdate => P();
        public string AfterUpdate => P();
        public string OnActivate => P();
        public string OnDeactivate => P();
        public string OnClose => P();
        public string OnUnload => P();
        public string OnGotFocus => P();
        public string OnLostFocus => P();
        public string OnResize => P();
        public string OnTimer => P();
        public string BeforeInsert => P();
        public string AfterInsert => P();
        public string OnDelete => P();
        public string BeforeDelConfirm => P();
        public string AfterDelConfirm => P();
        public string OnDirty => P();
        public string OnUndo => P();
        public string OnError => P();
        public string OnFilter => P();
        public string OnApplyFilter => P();
        public string OnKeyDown => P();
        public string OnKeyUp => P();
        public string OnKeyPress => P();
        public string OnMouseDown => P();
        public string OnMouseUp => P();
        public string OnMouseMove => P();
        public string OnNoData => P();
        public string OnPage => P();
        #endregion

        /// <summary>
        /// 열린 폼/보고서로 포커스를 옮긴다. 닫혀 있으면 아무것도 하지 않는다.
        /// (AccessCM.RunBlockOnThread의 스레드에서 불리므로 예외를 밖으로 내지 않는다.)
        /// </summary>
        public void SetFocus()
        {
            try
            {
                dynamic document = Live;
                if (document != null)
                    document.SetFocus();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>열린 개체의 멤버를 읽는다. 닫혀 있거나 읽을 수 없으면 null.</summary>
        protected string Member(Func<dynamic, string> read)
        {
            object document = Live;
            if (document == null)
                return null;
            try
            {
                return read(document);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 열려 있는 폼 (ActionCheckFormPropertyObject, ActionRunFormEventObject가 읽음)
    /// </summary>
    internal class ACMDynamicForm : ACMDynamicDocument
    {
        internal ACMDynamicForm(ACMForm form)
            : base(form)
        {
        }
    }

    /// <summary>
    /// 열려 있는 보고서 (ActionCheckReportPropertyObject가 읽음)
    /// </summary>
    internal class ACMDynamicReport : ACMDynamicDocument
    {
        internal ACMDynamicReport(ACMReport report)
            : base(report)
        {
        }

        /// <summary>페이지 수</summary>
        public string Pages { get { return Member(o => Convert.ToString(o.Pages)); } }
    }
}
