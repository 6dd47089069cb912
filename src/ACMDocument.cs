/*
 * Holds a form or report as read at load time. ACMFormProperties exposes the form-level settings
 * through the shared FormReaders table, and ACMDocument fills them and wraps every control when it
 * is constructed. The constructor reports progress, stores the identity fields, snapshots the
 * document, then builds one ACMControl per control. Each control gets this object as its owner so
 * it can later ask GetOpenObject for the running document. Lookups by name or caption search that
 * fixed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Access;
using Check;

namespace AccessCM2007
{
    /// <summary>
    /// 폼과 보고서의 속성 (IsEqualFormObject, IsEqualReportObject, ActionCheck*PropertyObject가 PropNames로 읽는 이름).
    /// 값은 ACMProperty.FormReaders의 표시 문자열이며, 액세스 개체에 없는 속성은 null.
    /// </summary>
    internal abstract class ACMFormProperties : ACMPropertyObject
    {
        /// <summary>
        /// One static table serves forms and reports alike. Entries for properties missing from an
        /// object's Properties collection are stored as null by Snapshot.
        /// </summary>
        protected override Dictionary<string, ACMPropertyReader> Readers { get { return ACMProperty.FormReaders; } }

        #region 속성
        /// <summary>
        /// ACMFormProperties does not override Live. Unless a subclass does, these getters always
        /// return the load-time snapshot, and each name must match a FormReaders key.
        /// </summary>
        public string Caption => P();
        public string DefaultView => P();
        public string IsAllowFormView => P();
        public string IsAllowDatasheetView => P();
        public string IsAllowPivotTableView => P();
        public string IsAllowPivotChartView => P();
        public string IsAllowLayoutView => P();
        public string PictureType => P();
        public string Picture => P();
        public string IsPictureTiling => P();
        public string PictureAlign => P();
        public string PictureSizeMode => P();
        public string Width => P();
        public string IsAutoCenter => P();
        public string IsAutoSize => P();
        public string IsFitToScreen => P();
        public string BorderStyle => P();
        public string HasRecordSelector => P();
        public string HasNavigationButtons => P();
        public string NavigationCaption => P();
        public string HasDividingLines => P();
        public string ScrollBars => P();
        public string HasControlBox => P();
        public string HasCloseButton => P();
        public string MinMaxButton => P();
        public string IsMoveable => P();
        public string SplitFormSize => P();
        public string SplitFormOrientation => P();
        public string HasSplitFormSplitterBar => P();
        public string SplitFormDatasheet => P();
        public string SplitFormPrinting => P();
        public string IsSaveSplitterBarPosition => P();
        public string IsSubdatasheetExpanded => P();
        public string SubdatasheetHeight => P();
        public string GridX => P();
        public string GridY => P();
        public string IsLayoutForPrint => P();
        public string Orientation => P();
        public string PaletteSource => P();
        public string RecordSource => P();
        public string RecordsetType => P();
        public string IsFetchDefault => P();
        public string Filter => P();
        public string IsFilterOn => P();
        public string IsFilterOnLoad => P();
        public string OrderBy => P();
        public string IsOrderByOn => P();
        public string IsOrderByOnLoad => P();
        public string IsWaitForPostProcessing => P();
        public string CanDataEntry => P();
        public string IsAllowAdditions => P();
        public string IsAllowDeletions => P();
        public string IsAllowEdits => P();
        public string IsAllowFilters => P();
        public string RecordLocks => P();
        public string IsPopUp => P();
        public string IsModal => P();
        public string Cycle => P();
        public string RibbonName => P();
        public string Toolbar => P();
        public string IsShortcutMenu => P();
        public string MenuBar => P();
        public string ShortcutMenuBar => P();
        public string HasModule => P();
        public string UseDefaultPaperSize => P();
        public string IsFastLaserPrinting => P();
        public string Tag => P();
        #endregion
    }

    /// <summary>
    /// 적재할 때 디자인 보기로 읽은 폼 또는 보고서: 속성과 컨트롤.
    /// </summary>
    internal abstract class ACMDocument : ACMFormProperties
    {
        /// <summary>
        /// Filled once by the constructor in the order of the Controls collection and not changed
        /// here afterwards. Both lookups return the first match in that order.
        /// </summary>
        protected List<ACMControl> ControlList = new List<ACMControl>();

        public string Name { get; private set; }
        public Application Application { get; private set; }
        public bool IsReport { get; private set; }

        protected ACMDocument(object document, Application app, string name, Microsoft.Office.Interop.Access.Controls controls, bool isReport, ProgressItem item)
        {
            string kind = isReport ? "보고서" : "폼";
            item.Begin(name + " " + kind + " 정보를 읽고 있습니다.");

            // IsReport must be assigned before the control loop, because each ACMControl
            // constructor reads owner.IsReport to choose form or report section names.
            Name = name;
            Application = app;
            IsReport = isReport;

            // Form-level settings are snapshotted before any control is read. Done is reported
            // only after every control has been read.
            Snapshot(document);
            foreach (Control control in controls)
                ControlList.Add(new ACMControl(control, this));

            item.Done(name + " " + kind + " 정보를 읽었습니다.");
        }

        /// <summary>
        /// 지금 열려 있는 액세스 폼/보고서. 열려 있지 않으면 null.
        /// </summary>
        internal abstract object GetOpenObject();

        /// <summary>이름이 name인 컨트롤. 없으면 null.</summary>
        public ACMControl GetControl(string name)
        {
            // Names are compared with ordinal, case-sensitive equality.
            return ControlList.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>캡션이 caption인 첫 번째 컨트롤. 없으면 null.</summary>
        public ACMControl GetControlByCaption(string caption)
        {
            // Caption goes through P for every control, so while the document is open this reads
            // each control's caption from the running form in turn. Controls without a Caption
            // give null, so a null argument matches the first of them.
            return ControlList.FirstOrDefault(c => c.Caption == caption);
        }
    }
}
