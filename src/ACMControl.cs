/*
 * Wraps one control of a loaded form or report and exposes its settings as display strings, plus
 * two actions that work on the running control. The constructor records the owning document, the
 * control name and its section, then snapshots every entry of ACMProperty.ControlReaders. After
 * that, each getter goes through P. P asks Live for this control on the currently open document
 * and reads it there, or falls back to the snapshot when the document is closed or the control
 * cannot be found. SelectItem and SetFocus work only through Live, and ACMSection turns the
 * numeric section value into a section name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AccessCM2007.CheckObject;

namespace AccessCM2007
{
    /// <summary>
    /// 폼이나 보고서의 컨트롤 하나.
    /// 컨트롤이 있는 폼/보고서가 열려 있으면 속성을 열린 컨트롤에서 바로 읽고(Value 등), 닫혀 있으면 적재할 때(디자인 보기) 읽은 값을 돌려준다.
    /// 속성 이름과 읽는 액세스 속성은 ACMProperty.ControlReaders에 있다.
    /// </summary>
    internal class ACMControl : ACMPropertyObject
    {
        /// <summary>
        /// The document this control was read from. Live asks it for the open object, SelectItem
        /// puts its Name in the error message, and the constructor takes IsReport from it to name
        /// the section.
        /// </summary>
        readonly ACMDocument owner;

        /// <summary>
        /// Every ACMControl shares this one static table. P looks entries up by the calling member
        /// name, so each getter below needs a key spelled exactly the same.
        /// </summary>
        protected override Dictionary<string, ACMPropertyReader> Readers { get { return ACMProperty.ControlReaders; } }

        /// <summary>열린 폼/보고서의 이 컨트롤. 열려 있지 않으면 null.</summary>
        protected override object Live
        {
            get
            {
                // Looked up again on every access rather than cached, so each property read sees
                // whether the document is open right now. Closing the form makes later reads fall
                // back to the snapshot.
                object document = owner.GetOpenObject();
                if (document == null)
                    return null;
                try
                {
                    // Controls is indexed by the name captured at load time. If no control of that
                    // name exists on the open document, the lookup throws and the catch below
                    // turns that into null, which P treats the same as a closed document.
                    return ((dynamic)document).Controls[Name];
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public string Name { get; private set; }
        /// <summary>컨트롤이 있는 구역 (본문, 폼 머리글 ...)</summary>
        public ACMSection Section { get; private set; }

        internal ACMControl(Microsoft.Office.Interop.Access.Control control, ACMDocument owner)
        {
            this.owner = owner;
            Name = control.Name;
            // Section is read as an untyped value. A null result is treated as 0, which ACMSection
            // maps to the first name, 본문.
            object section = AccessCM.GetPropertyValue(control, "Section");
            Section = new ACMSection(section == null ? 0 : Convert.ToInt32(section), owner.IsReport);
            // Snapshot runs after Name and Section are set. It stores a value, possibly null, for
            // every key in ControlReaders, so reads on a closed document never miss a key.
            Snapshot(control);
        }

        #region 데이터 / 기타 속성
        /// <summary>
        /// Each getter passes its own name to P through CallerMemberName. When the document is
        /// open, a name with no matching ControlReaders key throws KeyNotFoundException; on a
        /// closed document it just returns null. Renaming a getter or a key therefore has to be
        /// done on both sides.
        /// </summary>
        public string Value => P();
        public string ControlType => P();
        public string SourceObject => P();
        public string LinkMasterFields => P();
        public string LinkChildFields => P();
        public string ControlSource => P();
        public string RowSource => P();
        public string RowSourceType => P();
        public string BoundColumn => P();
        public string RunningSum => P();
        public string IsTrippleState => P();
        public string IsLimitToList => P();
        public string IsAllowValueListEdits => P();
        public string ListItemsEditForm => P();
        public string IsInheritValueList => P();
        public string IsShowOnlyRowSourceValues => P();
        public string TextFormat => P();
        public string DefaultValue => P();
        public string InputMask => P();
        public string ValidationRule => P();
        public string ValidationText => P();
        public string FilterLookup => P();
        public string IsFilterOnEmptyMaster => P();
        public string IsEnabled => P();
        public string IsAutoExpand => P();
        public string IsLocked => P();
        public string IsCursorOnHover => P();
        public string IsDefault => P();
        public string IsCancel => P();
        public string DatasheetCaption => P();
        public string IsAsianLineBreak => P();
        public string IsEnterKeyBehavior => P();
        public string ControlTipText => P();
        public string TabIndex => P();
        public string IsTabStop => P();
        public string StatusBarText => P();
        public string ShorcutMenuBar => P();
        public string IsAutoRepeat => P();
        public string IsAutoTab => P();
        public string IsVertical => P();
        public string IsAllowAutoCorrect => P();
        public string IsIMEHold => P();
        public string IMEMode => P();
        public string IMESentenceMode => P();
        public string Tag => P();
        #endregion

        #region 형식 속성
        public string Format => P();
        public string DecimalPlaces => P();
        public string Caption => P();
        public string PictureCaptionArrangement => P();
        public string IsVisible => P();
        public string TabFixedWidth => P();
        public string TabFixedHeight => P();
        public string Style => P();
        public string PageIndex => P();
        public string IsShowDatePicker => P();
        public string IsMultiRow => P();
        public string PictureType => P();
        public string Picture => P();
        public string IsPictureTiling => P();
        public string PictureAlign => P();
        public string PictureSizeMode => P();
        public string ColumnCount => P();
        public string ColumnWidths => P();
        public string IsColumnHeads => P();
        public string ListRows => P();
        public string ListWidth => P();
        public string SeparatorCharacters => P();
        public string Width => P();
        public string Height => P();
        public string Top => P();
        public string Left => P();
        public string BackStyle => P();
        public string IsTransparent => P();
        public string IsUseTheme => P();
        public string BackColor => P();
        public string BorderStyle => P();
        public string BorderWidth => P();
        public string BorderColor => P();
        public string HoverColor => P();
        public string PressedColor => P();
        public string HoverForeColor => P();
        public string PressedForeColor => P();
        public string SpecialEffect => P();
        public string FontName => P();
        public string FontSize => P();
        public string TextAlign => P();
        public string FontWeight => P();
        public string IsFontUnderline => P();
        public string IsFontItalic => P();
        public string ForeColor => P();
        public string LineSpacing => P();
        public string IsHyperlink => P();
        public string DisplayAsHyperlink => P();
        public string HyperlinkAddress => P();
        public string HyperlinkSubAddress => P();
        public string HyperlinkTarget => P();
        public string GridlineStyleTop => P();
        public string GridlineStyleBottom => P();
        public string GridlineStyleLeft => P();
        public string GridlineStyleRight => P();
        public string GridlineWidthTop => P();
        public string GridlineWidthBottom => P();
        public string GridlineWidthLeft => P();
        public string GridlineWidthRight => P();
        public string TopMargin => P();
        public string BottomMargin => P();
        public string LeftMargin => P();
        public string RightMargin => P();
        public string TopPadding => P();
        public string BottomPadding => P();
        public string LeftPadding => P();
        public string RightPadding => P();
        public string HorizontalAnchor => P();
        public string VerticalAnchor => P();
        public string CanGrow => P();
        public string CanShirnk => P();
        public string DisplayWhen => P();
        public string ReadingOrder => P();
        public string ScrollBarAlign => P();
        public string NumeralShapes => P();
        public string KeyboardLanguage => P();
        public string IsShowPageHeaderAndPageFooter => P();
        public string HideDuplicates => P();
        #endregion

        #region 이벤트 (AccessCM.GetPropertyEvent: "컨트롤이름_Click" 등)
        /// <summary>
        /// Event getters take the same P path. Their readers are the ones WithEvents added from
        /// ControlEvents, so each name here must also appear in that array.
        /// </summary>
        public string OnClick => P();
        public string OnDblClick => P();
        public string BeforeUpdate => P();
        public string AfterUpdate => P();
        public string OnExit => P();
        public string OnEnter => P();
        public string OnGotFocus => P();
        public string OnLostFocus => P();
        public string OnChange => P();
        public string OnKeyDown => P();
        public string OnKeyUp => P();
        public string OnKeyPress => P();
        public string OnMouseDown => P();
        public string OnMouseUp => P();
        public string OnMouseMove => P();
        public string OnDirty => P();
        public string OnUndo => P();
        public string OnNotInList => P();
        #endregion

        #region 동작

        /// <summary>
        /// 목록 상자/콤보 상자에서 보이는 텍스트가 item인 행을 골라 컨트롤의 값을 그 행의 ItemData(바운드 열 값)로 바꾼다.
        /// 보이는 열은 열 너비가 0이 아닌 첫 번째 열 (모두 0이면 첫 번째 열).
        /// 폼이 열려 있지 않거나 목록에 item이 없으면 CheckException.
        /// </summary>
        public void SelectItem(string item)
        {
            // Unlike the property getters, there is no snapshot fallback here. A closed document
            // or a control that cannot be found on it ends in the CheckException below.
            dynamic control = Live;
            if (control == null)
                throw new CheckException(string.Format("'{0}' 폼이 열려 있지 않아 '{1}' 컨트롤의 항목을 선택할 수 없습니다.", owner.Name, Name));

            // Raw values are passed, not the display strings, so GetShownColumn can parse the
            // count and the semicolon-separated widths itself.
            int column = GetShownColumn(AccessCM.GetPropertyValue(control, "ColumnCount"), AccessCM.GetPropertyValue(control, "ColumnWidths"));
            int count = control.ListCount;
            for (int row = 0; row < count; row++)
            {
                // The comparison is exact and case-sensitive on the string form of the visible
                // column. With duplicate texts the first matching row wins, and its ItemData, not
                // the visible text, becomes the new Value.
                if (Convert.ToString(control.Column(column, row)) == item)
                {
                    control.Value = control.ItemData(row);
                    return;
                }
            }

            throw new CheckException(string.Format("'{0}' 컨트롤에 '{1}' 항목이 없습니다.", Name, item));
        }

        /// <summary>
        /// 열린 컨트롤로 포커스를 옮긴다. 열려 있지 않으면 아무것도 하지 않는다.
        /// (AccessCM.RunBlockOnThread의 스레드에서 불리므로 예외를 밖으로 내지 않는다.)
        /// </summary>
        public void SetFocus()
        {
            // The try covers the call on the running control as well as the Live lookup, since
            // SetFocus can still throw after the control was found.
            try
            {
                dynamic control = Live;
                if (control != null)
                    control.SetFocus();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the first index below the column count whose width is missing or nonzero.
        /// Example: ColumnCount 3 with "0cm;0cm;2cm" gives 2. ColumnCount 3 with "0cm" gives 1,
        /// because index 1 has no width entry. ColumnCount 2 with "0;0" finds no match and falls
        /// back to 0.
        /// </summary>
        static int GetShownColumn(object columnCount, object columnWidths)
        {
            int count;
            // A missing, non-numeric or non-positive count becomes 1, so the loop always checks at
            // least column 0.
            if (columnCount == null || !int.TryParse(columnCount.ToString(), out count) || count < 1)
                count = 1;
            string[] widths = (columnWidths == null) ? new string[0] : columnWidths.ToString().Split(';');

            for (int i = 0; i < count; i++)
                if (i >= widths.Length || !IsZeroWidth(widths[i]))
                    return i;
            return 0;
        }

        /// <summary>"0", "0cm", "0트윕" 등은 0, 빈 항목(기본 너비)은 0이 아님.</summary>
        static bool IsZeroWidth(string width)
        {
            // Only the leading run of digits and dots is kept, so unit text after the number is
            // ignored: "0cm" gives "0", "2.5cm" gives "2.5". A width that starts with any other
            // character, or a lone ".", leaves text that does not parse and counts as nonzero.
            string number = string.Empty;
            foreach (char c in width.Trim())
            {
                if (!char.IsDigit(c) && c != '.')
                    break;
                number += c;
            }
            double value;
            // The invariant culture makes the dot the decimal separator in every locale, so "0.0"
            // and ".0" both count as zero.
            return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value == 0;
        }
        #endregion
    }

    /// <summary>
    /// 컨트롤이 있는 구역. SectionType은 액세스에 보이는 구역 이름.
    /// </summary>
    internal class ACMSection
    {
        /// <summary>
        /// Both arrays are indexed by Access section values 0 to 4. Only the header and footer
        /// names differ between forms and reports.
        /// </summary>
        static readonly string[] FormSections = { "본문", "폼 머리글", "폼 바닥글", "페이지 머리글", "페이지 바닥글" };
        static readonly string[] ReportSections = { "본문", "보고서 머리글", "보고서 바닥글", "페이지 머리글", "페이지 바닥글" };

        public string SectionType { get; private set; }

        /// <param name="index">액세스의 Section 값 (0 본문, 1 머리글, 2 바닥글, 3 페이지 머리글, 4 페이지 바닥글, 5 이후 그룹 머리글/바닥글)</param>
        public ACMSection(int index, bool isReport)
        {
            string[] names = isReport ? ReportSections : FormSections;
            // Values past the fixed names are group sections, taken in header/footer pairs
            // starting at 5. 5 gives 그룹 수준 1 머리글, 6 gives 그룹 수준 1 바닥글, 7 gives 그룹 수준 2 머리글.
            // Negative values are kept as their number text.
            if (index >= 0 && index < names.Length)
                SectionType = names[index];
            else if (index >= names.Length)
                SectionType = string.Format("그룹 수준 {0} {1}", (index - 5) / 2 + 1, (index - 5) % 2 == 0 ? "머리글" : "바닥글");
            else
                SectionType = index.ToString();
        }
    }
}
