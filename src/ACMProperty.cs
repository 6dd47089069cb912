/*
 * Turns Access object properties into the display strings the rest of the module compares.
 * ACMPropertyReader pairs an Access property name with a read function and returns null instead of
 * throwing. The static ACMProperty class builds the field, form/report and control tables from
 * small factory helpers and shared label arrays, and adds event readers through WithEvents.
 * ACMPropertyObject uses one table per subclass: Snapshot runs every reader once against the
 * design-time object, and P later reads a single entry from the live object or from those saved
 * values. All tables are filled once during static initialization and are only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Access;

namespace AccessCM2007
{
    /// <summary>
    /// 속성 하나를 액세스가 보여주는 표시 문자열로 읽는 함수.
    /// Access는 읽는 액세스 속성의 이름이며, 개체에 그 속성이 없으면 함수를 부르지 않고 null을 돌려준다.
    /// (Access가 null이면 개체의 멤버를 직접 읽는 함수다.)
    /// </summary>
    internal sealed class ACMPropertyReader
    {
        /// <summary>
        /// The Access-side property name checked against the object's property list. Null means the
        /// reader reads a member directly and skips that check.
        /// </summary>
        public string Access { get; private set; }
        readonly Func<object, string> read;

        public ACMPropertyReader(string access, Func<object, string> read)
        {
            Access = access;
            this.read = read;
        }

        /// <param name="names">개체가 가진 속성 이름들. null이면 확인하지 않고 읽는다.</param>
        public string Read(object obj, ICollection<string> names)
        {
            // The name check applies only during Snapshot, where names comes from
            // GetPropertyNames. Live reads from P pass null and rely on the catch below instead.
            // Contains uses the collection's own comparer, which is case-insensitive for the set
            // GetPropertyNames builds.
            if (names != null && Access != null && !names.Contains(Access))
                return null;
            try
            {
                return read(obj);
            }
            catch (Exception)
            {
                // Every failure collapses to null, so a caller cannot tell an absent property from
                // one that threw while being read.
                return null;
            }
        }
    }

    /// <summary>
    /// 폼/보고서, 컨트롤, 필드의 속성 이름(이 모듈의 이름) -> 읽기 함수 표.
    /// 적재할 때의 값 저장(Snapshot)과 열린 개체에서 바로 읽기에 같은 표를 쓴다.
    /// </summary>
    internal static class ACMProperty
    {
        #region 읽기 함수 만들기

        /// <summary>
        /// Each helper captures the Access name in a closure once, when the table is built. The
        /// returned reader is then reused for every object read later.
        /// </summary>
        static ACMPropertyReader R(string access, Func<object, string> read) { return new ACMPropertyReader(access, read); }
        static ACMPropertyReader Str(string access) { return R(access, o => AccessCM.GetPropertyString(o, access)); }
        static ACMPropertyReader Bool(string access) { return R(access, o => AccessCM.GetPropertyBoolString(o, access)); }
        static ACMPropertyReader Width(string access) { return R(access, o => AccessCM.GetPropertyWidth(o, access)); }
        static ACMPropertyReader Color(string access) { return R(access, o => AccessCM.GetPropertyColorString(o, access)); }
        /// <summary>
        /// List, Width, Color, Bool and Str differ only in which AccessCM formatter the closure
        /// calls. The label array passed to List is captured by reference, not copied.
        /// </summary>
        static ACMPropertyReader List(string access, params string[] labels) { return R(access, o => AccessCM.GetPropertyList(o, access, labels)); }

        /// <summary>"값=표시" 쌍으로 값을 표시 문자열로 바꾼다. 목록에 없는 값은 그대로.</summary>
        static ACMPropertyReader Switch(string access, params string[] pairs)
        {
            // Each pair is split at its first '=' only, so the display part may itself contain
            // '='. Example: "Table/Query=테이블/쿼리" becomes key Table/Query and display 테이블/쿼리. A
            // pair with no '=' fails here, during static initialization of the class.
            KeyValuePair<string, string>[] table = pairs.Select(p => p.Split(new char[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(p[0], p[1])).ToArray();
            return R(access, o => AccessCM.GetPropertySwitch(o, access, table));
        }

        /// <summary>너비 값. 숫자가 아니면(Auto) "자동".</summary>
        static ACMPropertyReader WidthOrAuto(string access)
        {
            return R(access, o =>
            {
                // The width formatter is tried first. Only when it gives null is the raw string
                // read and compared, so "Auto" and 자동 both come out as 자동 and any other text
                // passes through unchanged.
                string width = AccessCM.GetPropertyWidth(o, access);
                if (width != null)
                    return width;
                string raw = AccessCM.GetPropertyString(o, access);
                return (raw == "Auto" || raw == "자동") ? "자동" : raw;
            });
        }

        /// <summary>소수 자릿수: 255는 "자동".</summary>
        static ACMPropertyReader Decimal(string access)
        {
            // Any other value, including null for a missing property, is returned as read.
            return R(access, o => { string s = AccessCM.GetPropertyString(o, access); return s == "255" ? "자동" : s; });
        }

        /// <summary>
        /// 이벤트 속성: AccessCM.GetPropertyEvent로 읽는다. 프로시저 이름의 개체 부분은 폼이면 "Form", 보고서면 "Report",
        /// 컨트롤이면 컨트롤 이름(공백은 VBA처럼 '_'), 함수 부분은 속성 이름에서 "On"을 뗀 것(OnClick -> Click, BeforeUpdate -> BeforeUpdate).
        /// </summary>
        static ACMPropertyReader Event(string access)
        {
            // The prefix test is case-sensitive and strips exactly two characters. OnNoData gives
            // NoData, while AfterDelConfirm and BeforeInsert are kept whole.
            string func = access.StartsWith("On") ? access.Substring(2) : access;
            // ProcedureObjectName is called inside the lambda, so it uses whichever object is
            // being read, whether live or at snapshot time.
            return R(access, o => AccessCM.GetPropertyEvent(o, access, ProcedureObjectName(o), func));
        }

        static string ProcedureObjectName(object obj)
        {
            // Form and Report are the Access interop types. Anything else is treated as a control
            // and must expose Name; otherwise the member access throws, and Read turns that into
            // null.
            if (obj is Form)
                return "Form";
            if (obj is Report)
                return "Report";
            // Example: a control named "Order Date" yields Order_Date.
            return ((string)((dynamic)obj).Name).Replace(' ', '_');
        }

        /// <summary>개체가 가진 속성 이름들 (액세스처럼 대소문자 구분 없음). 읽을 수 없으면 null(속성마다 직접 읽음).</summary>
        internal static HashSet<string> GetPropertyNames(object obj)
        {
            try
            {
                // OrdinalIgnoreCase makes lookups match Access names regardless of case, and
                // duplicate names collapse into one entry.
                HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (dynamic p in ((dynamic)obj).Properties)
                    names.Add((string)p.Name);
                return names;
            }
            catch (Exception)
            {
                // A null set tells Snapshot to skip the name filter. Each reader is then tried
                // directly, and only its own exception handling decides the result.
                return null;
            }
        }
        #endregion

        #region 공통 표시 목록

        /// <summary>
        /// These arrays are shared by several tables, so editing one changes field, form and
        /// control readers together. They must stay declared above the tables: static field
        /// initializers run in textual order, and otherwise the arrays would still be null when
        /// List captures them or Switch splits them.
        /// </summary>
        static readonly string[] TextAligns = { "일반", "왼쪽", "가운데", "오른쪽", "배분" };
        static readonly string[] ImeModes = { "컨트롤 안 함", "설정", "해제", "사용 안 함", "히라가나", "전자 가타카나", "반자 가타카나", "전자 영숫자", "반자 영숫자", "전자 한글", "반자 한글" };
        static readonly string[] ImeSentenceModes = { "일반", "복수 어절", "대화", "없음" };
        static readonly string[] PictureTypes = { "포함", "연결", "공유" };
        static readonly string[] PictureAlignments = { "왼쪽 위", "오른쪽 위", "가운데", "왼쪽 아래", "오른쪽 아래", "폼 가운데" };
        static readonly string[] SizeModes = { "0=자르기", "1=늘이기", "3=확대/축소", "4=가로 늘이기", "5=세로 늘이기" };
        static readonly string[] RowSourceTypes = { "Table/Query=테이블/쿼리", "Value List=값 목록", "Field List=필드 목록" };
        static readonly string[] LineStyles = { "투명", "실선", "파선", "짧은 파선", "점선", "드문 점선", "파선-점선", "파선-점선-점선", "이중 실선" };
        static readonly string[] LineWidths = { "가는 선", "1pt", "2pt", "3pt", "4pt", "5pt", "6pt" };
        static readonly string[] FontWeights = { "100=얇게", "200=아주 가늘게", "300=가늘게", "400=보통", "500=중간", "600=약간 굵게", "700=굵게", "800=아주 굵게", "900=진하게" };

        /// <summary>Form.CurrentView (AcCurrentView) -> 보기 이름. ACMForm.OpenForm이 받는 이름과 같다.</summary>
        internal static readonly string[] ViewNames = { "디자인 보기", "폼 보기", "데이터시트 보기", "피벗 테이블 보기", "피벗 차트 보기", "인쇄 미리 보기", "보고서 보기", "레이아웃 보기" };
        #endregion

        #region 필드 (ACMFieldDef; 순서, 데이터 형식, 크기, 결과 유형, 새 값, 인덱스는 ACMFieldDef가 계산)

        /// <summary>
        /// These keys are the names ACMFieldDef looks up and are independent of the control table.
        /// The same Access property LimitToList is keyed LimitToList here but IsLimitToList for
        /// controls. Format and DisplayControl use AccessCM's own value tables instead of a Switch
        /// built in this file.
        /// </summary>
        internal static readonly Dictionary<string, ACMPropertyReader> FieldReaders = new Dictionary<string, ACMPropertyReader>
        {
            { "SourceTable", Str("SourceTable") }, { "SourceField", Str("SourceField") },
            { "Format", R("Format", o => AccessCM.GetPropertySwitch(o, "Format", AccessCM.Formats)) },
            { "Expression", Str("Expression") }, { "DecimalPlaces", Decimal("DecimalPlaces") },
            { "InputMask", Str("InputMask") }, { "Caption", Str("Caption") }, { "DefaultValue", Str("DefaultValue") },
            { "ValidationRule", Str("ValidationRule") }, { "ValidationText", Str("ValidationText") },
            { "IsRequired", Bool("Required") }, { "IsAllowZeroLength", Bool("AllowZeroLength") },
            { "UnicodeCompression", Bool("UnicodeCompression") },
            { "IMEMode", List("IMEMode", ImeModes) }, { "IMESentenceMode", List("IMESentenceMode", ImeSentenceModes) },
            { "TextAlign", List("TextAlign", TextAligns) },
            { "DisplayControl", R("DisplayControl", o => AccessCM.GetPropertySwitch(o, "DisplayControl", AccessCM.ControlTypes)) },
            { "RowSourceType", Switch("RowSourceType", RowSourceTypes) }, { "RowSource", Str("RowSource") },
            { "BoundColumn", Str("BoundColumn") }, { "ColumnCount", Str("ColumnCount") }, { "IsColumnHeads", Bool("ColumnHeads") },
            { "ColumnWidths", Width("ColumnWidths") }, { "ListRows", Str("ListRows") }, { "ListWidth", WidthOrAuto("ListWidth") },
            { "LimitToList", Bool("LimitToList") }, { "IsAllowMultipleValues", Bool("AllowMultipleValues") },
            { "IsAllowValueListEdits", Bool("AllowValueListEdits") }, { "IsShowOnlyRowSourceValues", Bool("ShowOnlyRowSourceValues") },
        };
        #endregion

        #region 폼 / 보고서

        /// <summary>
        /// FormEvents is declared before FormReaders because the FormReaders initializer passes it
        /// to WithEvents. Placed below, it would still be null and the loop in WithEvents would
        /// throw during static initialization. The list includes OnNoData and OnPage, so one table
        /// covers forms and reports.
        /// </summary>
        internal static readonly string[] FormEvents = { "OnLoad", "OnOpen", "OnCurrent", "OnClick", "OnDblClick", "BeforeUpdate", "AfterUpdate",
            "OnActivate", "OnDeactivate", "OnClose", "OnUnload", "OnGotFocus", "OnLostFocus", "OnResize", "OnTimer", "BeforeInsert", "AfterInsert",
            "OnDelete", "BeforeDelConfirm", "AfterDelConfirm", "OnDirty", "OnUndo", "OnError", "OnFilter", "OnApplyFilter", "OnKeyDown", "OnKeyUp",
            "OnKeyPress", "OnMouseDown", "OnMouseUp", "OnMouseMove", "OnNoData", "OnPage" };

        /// <summary>
        /// The dictionary literal is built first, then WithEvents adds an Event reader for each
        /// name in FormEvents. Keys are the ACMFormProperties getter names, which often differ from
        /// the Access names they read: IsAutoSize reads AutoResize and HasRecordSelector reads
        /// RecordSelectors.
        /// </summary>
        internal static readonly Dictionary<string, ACMPropertyReader> FormReaders = WithEvents(new Dictionary<string, ACMPropertyReader>
        {
            { "Caption", Str("Caption") },
            { "DefaultView", List("DefaultView", "단일 폼", "연속 폼", "데이터시트", "피벗 테이블", "피벗 차트", "분할 표시 폼") },
            { "IsAllowFormView", Bool("AllowFormView") }, { "IsAllowDatasheetView", Bool("AllowDatasheetView") },
            { "IsAllowPivotTableView", Bool("AllowPivotTableView") }, { "IsAllowPivotChartView", Bool("AllowPivotChartView") },
            { "IsAllowLayoutView", Bool("AllowLayoutView") },
            { "PictureType", List("PictureType", PictureTypes) }, { "Picture", Str("Picture") }, { "IsPictureTiling", Bool("PictureTiling") },
            { "PictureAlign", List("PictureAlignment", PictureAlignments) }, { "PictureSizeMode", Switch("PictureSizeMode", SizeModes) },
            { "Width", Width("Width") }, { "IsAutoCenter", Bool("AutoCenter") }, { "IsAutoSize", Bool("AutoResize") }, { "IsFitToScreen", Bool("FitToScreen") },
            { "BorderStyle", List("BorderStyle", "없음", "가늘게", "조정 가능", "대화 상자") },
            { "HasRecordSelector", Bool("RecordSelectors") }, { "HasNavigationButtons", Bool("NavigationButtons") },
            { "NavigationCaption", Str("NavigationCaption") }, { "HasDividingLines", Bool("DividingLines") },
            { "ScrollBars", List("ScrollBars", "없음", "가로만", "세로만", "모두") },
            { "HasControlBox", Bool("ControlBox") }, { "HasCloseButton", Bool("CloseButton") },
            { "MinMaxButton", List("MinMaxButtons", "없음", "최소화 단추만", "최대화 단추만", "둘 다 표시") }, { "IsMoveable", Bool("Moveable") },
            { "SplitFormSize", Width("SplitFormSize") },
            { "SplitFormOrientation", List("SplitFormOrientation", "위쪽에 데이터시트", "아래쪽에 데이터시트", "왼쪽에 데이터시트", "오른쪽에 데이터시트") },
            { "HasSplitFormSplitterBar", Bool("SplitFormSplitterBar") },
            { "SplitFormDatasheet", List("SplitFormDatasheet", "편집 허용", "읽기 전용") },
            { "SplitFormPrinting", List("SplitFormPrinting", "폼만", "데이터시트만") },
            { "IsSaveSplitterBarPosition", Bool("SplitFormSplitterBarSave") },
            { "IsSubdatasheetExpanded", Bool("SubdatasheetExpanded") }, { "SubdatasheetHeight", Width("SubdatasheetHeight") },
            { "GridX", Str("GridX") }, { "GridY", Str("GridY") }, { "IsLayoutForPrint", Bool("LayoutForPrint") },
            { "Orientation", List("Orientation", "왼쪽에서 오른쪽", "오른쪽에서 왼쪽") }, { "PaletteSource", Str("PaletteSource") },
            { "RecordSource", Str("RecordSource") },
            { "RecordsetType", List("RecordsetType", "다이너셋", "다이너셋(일관성 없는 업데이트)", "스냅숏") },
            { "IsFetchDefault", Bool("FetchDefaults") }, { "Filter", Str("Filter") }, { "IsFilterOn", Bool("FilterOn") },
            { "IsFilterOnLoad", Bool("FilterOnLoad") }, { "OrderBy", Str("OrderBy") }, { "IsOrderByOn", Bool("OrderByOn") },
            { "IsOrderByOnLoad", Bool("OrderByOnLoad") }, { "IsWaitForPostProcessing", Bool("WaitForPostProcessing") },
            { "CanDataEntry", Bool("DataEntry") }, { "IsAllowAdditions", Bool("AllowAdditions") }, { "IsAllowDeletions", Bool("AllowDeletions") },
            { "IsAllowEdits", Bool("AllowEdits") }, { "IsAllowFilters", Bool("AllowFilters") },
            { "RecordLocks", List("RecordLocks", "잠그지 않음", "모든 레코드", "편집한 레코드") },
            { "IsPopUp", Bool("PopUp") }, { "IsModal", Bool("Modal") },
            { "Cycle", List("Cycle", "모든 레코드", "현재 레코드", "현재 페이지") },
            { "RibbonName", Str("RibbonName") }, { "Toolbar", Str("Toolbar") }, { "IsShortcutMenu", Bool("ShortcutMenu") },
            { "MenuBar", Str("MenuBar") }, { "ShortcutMenuBar", Str("ShortcutMenuBar") }, { "HasModule", Bool("HasModule") },
            { "UseDefaultPaperSize", Bool("UseDefaultPaperSize") }, { "IsFastLaserPrinting", Bool("FastLaserPrinting") }, { "Tag", Str("Tag") },
        }, FormEvents);
        #endregion

        #region 컨트롤

        /// <summary>
        /// Same ordering rule as FormEvents: ControlEvents must stay above ControlReaders. Each
        /// name must also match an event getter on ACMControl for P to find it.
        /// </summary>
        internal static readonly string[] ControlEvents = { "OnClick", "OnDblClick", "BeforeUpdate", "AfterUpdate", "OnExit", "OnEnter",
            "OnGotFocus", "OnLostFocus", "OnChange", "OnKeyDown", "OnKeyUp", "OnKeyPress", "OnMouseDown", "OnMouseUp", "OnMouseMove",
            "OnDirty", "OnUndo", "OnNotInList" };

        /// <summary>
        /// Keys must equal ACMControl member names character for character, since P looks them up
        /// by CallerMemberName. The Access name inside each reader is what is actually read, as
        /// with ShorcutMenuBar reading ShortcutMenuBar, CanShirnk reading CanShrink, and
        /// PictureSizeMode reading SizeMode here but PictureSizeMode for forms. Value has a null
        /// Access name, so it is read from the Value member even when that name is not in the
        /// property list. Controls without a value make that read throw and get null.
        /// </summary>
        internal static readonly Dictionary<string, ACMPropertyReader> ControlReaders = WithEvents(new Dictionary<string, ACMPropertyReader>
        {
            // 데이터 / 기타
            { "Value", R(null, o => AccessCM.GetInteropValue(((dynamic)o).Value)) },
            { "ControlType", R("ControlType", o => AccessCM.GetPropertySwitch(o, "ControlType", AccessCM.ControlTypes)) },
            { "SourceObject", Str("SourceObject") }, { "LinkMasterFields", Str("LinkMasterFields") }, { "LinkChildFields", Str("LinkChildFields") },
            { "ControlSource", Str("ControlSource") }, { "RowSource", Str("RowSource") }, { "RowSourceType", Switch("RowSourceType", RowSourceTypes) },
            { "BoundColumn", Str("BoundColumn") }, { "RunningSum", List("RunningSum", "아니요", "그룹", "모두") },
            { "IsTrippleState", Bool("TripleState") }, { "IsLimitToList", Bool("LimitToList") }, { "IsAllowValueListEdits", Bool("AllowValueListEdits") },
            { "ListItemsEditForm", Str("ListItemsEditForm") }, { "IsInheritValueList", Bool("InheritValueList") },
            { "IsShowOnlyRowSourceValues", Bool("ShowOnlyRowSourceValues") }, { "TextFormat", List("TextFormat", "일반 텍스트", "서식 있는 텍스트") },
            { "DefaultValue", Str("DefaultValue") }, { "InputMask", Str("InputMask") },
            { "ValidationRule", Str("ValidationRule") }, { "ValidationText", Str("ValidationText") },
            { "FilterLookup", List("FilterLookup", "안 함", "데이터베이스 기본값", "항상") }, { "IsFilterOnEmptyMaster", Bool("FilterOnEmptyMaster") },
            { "IsEnabled", Bool("Enabled") }, { "IsAutoExpand", Bool("AutoExpand") }, { "IsLocked", Bool("Locked") },
            { "IsCursorOnHover", List("CursorOnHover", "기본값", "하이퍼링크 손 모양") },
            { "IsDefault", Bool("Default") }, { "IsCancel", Bool("Cancel") }, { "DatasheetCaption", Str("DatasheetCaption") },
            { "IsAsianLineBreak", Bool("AsianLineBreak") }, { "IsEnterKeyBehavior", Switch("EnterKeyBehavior", "False=기본값", "True=필드에 새 줄") },
            { "ControlTipText", Str("ControlTipText") }, { "TabIndex", Str("TabIndex") }, { "IsTabStop", Bool("TabStop") },
            { "StatusBarText", Str("StatusBarText") }, { "ShorcutMenuBar", Str("ShortcutMenuBar") },
            { "IsAutoRepeat", Bool("AutoRepeat") }, { "IsAutoTab", Bool("AutoTab") }, { "IsVertical", Bool("Vertical") },
            { "IsAllowAutoCorrect", Bool("AllowAutoCorrect") }, { "IsIMEHold", Bool("IMEHold") },
            { "IMEMode", List("IMEMode", ImeModes) }, { "IMESentenceMode", List("IMESentenceMode", ImeSentenceModes) }, { "Tag", Str("Tag") },

            // 형식
            { "Format", R("Format", o => AccessCM.GetPropertySwitch(o, "Format", AccessCM.Formats)) }, { "DecimalPlaces", Decimal("DecimalPlaces") },
            { "Caption", Str("Caption") },
            { "PictureCaptionArrangement", List("PictureCaptionArrangement", "캡션 없음", "일반", "위쪽", "아래쪽", "왼쪽", "오른쪽") },
            { "IsVisible", Bool("Visible") }, { "TabFixedWidth", Width("TabFixedWidth") }, { "TabFixedHeight", Width("TabFixedHeight") },
            { "Style", List("Style", "탭", "단추", "없음") }, { "PageIndex", Str("PageIndex") },
            { "IsShowDatePicker", List("ShowDatePicker", "안 함", "날짜에 대해") }, { "IsMultiRow", Bool("MultiRow") },
            { "PictureType", List("PictureType", PictureTypes) }, { "Picture", Str("Picture") }, { "IsPictureTiling", Bool("PictureTiling") },
            { "PictureAlign", List("PictureAlignment", PictureAlignments) }, { "PictureSizeMode", Switch("SizeMode", SizeModes) },
            { "ColumnCount", Str("ColumnCount") }, { "ColumnWidths", Width("ColumnWidths") }, { "IsColumnHeads", Bool("ColumnHeads") },
            { "ListRows", Str("ListRows") }, { "ListWidth", WidthOrAuto("ListWidth") },
            { "SeparatorCharacters", List("SeparatorCharacters", "시스템 구분 기호", "새 줄", "세미콜론", "쉼표", "탭") },
            { "Width", Width("Width") }, { "Height", Width("Height") }, { "Top", Width("Top") }, { "Left", Width("Left") },
            { "BackStyle", List("BackStyle", "투명", "보통") }, { "IsTransparent", Bool("Transparent") }, { "IsUseTheme", Bool("UseTheme") },
            { "BackColor", Color("BackColor") }, { "BorderStyle", List("BorderStyle", LineStyles) }, { "BorderWidth", List("BorderWidth", LineWidths) },
            { "BorderColor", Color("BorderColor") }, { "HoverColor", Color("HoverColor") }, { "PressedColor", Color("PressedColor") },
            { "HoverForeColor", Color("HoverForeColor") }, { "PressedForeColor", Color("PressedForeColor") },
            { "SpecialEffect", List("SpecialEffect", "평면", "볼록", "오목", "새김", "그림자", "조각") },
            { "FontName", Str("FontName") }, { "FontSize", Str("FontSize") }, { "TextAlign", List("TextAlign", TextAligns) },
            { "FontWeight", Switch("FontWeight", FontWeights) }, { "IsFontUnderline", Bool("FontUnderline") }, { "IsFontItalic", Bool("FontItalic") },
            { "ForeColor", Color("ForeColor") }, { "LineSpacing", Width("LineSpacing") }, { "IsHyperlink", Bool("IsHyperlink") },
            { "DisplayAsHyperlink", List("DisplayAsHyperlink", "하이퍼링크인 경우", "항상", "안 함") },
            { "HyperlinkAddress", Str("HyperlinkAddress") }, { "HyperlinkSubAddress", Str("HyperlinkSubAddress") }, { "HyperlinkTarget", Str("HyperlinkTarget") },
            { "GridlineStyleTop", List("GridlineStyleTop", LineStyles) }, { "GridlineStyleBottom", List("GridlineStyleBottom", LineStyles) },
            { "GridlineStyleLeft", List("GridlineStyleLeft", LineStyles) }, { "GridlineStyleRight", List("GridlineStyleRight", LineStyles) },
            { "GridlineWidthTop", List("GridlineWidthTop", LineWidths) }, { "GridlineWidthBottom", List("GridlineWidthBottom", LineWidths) },
            { "GridlineWidthLeft", List("GridlineWidthLeft", LineWidths) }, { "GridlineWidthRight", List("GridlineWidthRight", LineWidths) },
            { "TopMargin", Width("TopMargin") }, { "BottomMargin", Width("BottomMargin") }, { "LeftMargin", Width("LeftMargin") }, { "RightMargin", Width("RightMargin") },
            { "TopPadding", Width("TopPadding") }, { "BottomPadding", Width("BottomPadding") }, { "LeftPadding", Width("LeftPadding") }, { "RightPadding", Width("RightPadding") },
            { "HorizontalAnchor", List("HorizontalAnchor", "왼쪽", "오른쪽", "모두") }, { "VerticalAnchor", List("VerticalAnchor", "위쪽", "아래쪽", "모두") },
            { "CanGrow", Bool("CanGrow") }, { "CanShirnk", Bool("CanShrink") },
            { "DisplayWhen", List("DisplayWhen", "항상", "인쇄할 때만", "화면에만") },
            { "ReadingOrder", List("ReadingOrder", "상황에 맞게", "왼쪽에서 오른쪽", "오른쪽에서 왼쪽") },
            { "ScrollBarAlign", List("ScrollBarAlign", "시스템", "오른쪽", "왼쪽") },
            { "NumeralShapes", List("NumeralShapes", "시스템", "아랍어", "국가별", "힌디어") },
            { "KeyboardLanguage", List("KeyboardLanguage", "시스템") },
            { "IsShowPageHeaderAndPageFooter", Bool("ShowPageHeaderAndPageFooter") }, { "HideDuplicates", Bool("HideDuplicates") },
        }, ControlEvents);
        #endregion

        /// <summary>
        /// Adds to and returns the same dictionary, changing the table literal in place. The
        /// indexer overwrites, so an event name that also appears in the literal ends up with the
        /// event reader.
        /// </summary>
        static Dictionary<string, ACMPropertyReader> WithEvents(Dictionary<string, ACMPropertyReader> table, string[] events)
        {
            foreach (string e in events)
                table[e] = Event(e);
            return table;
        }
    }

    /// <summary>
    /// 읽기 함수 표(Readers)로 속성을 읽는 개체의 바탕 클래스.
    /// 속성은 P()로 읽는다: 열린 액세스 개체(Live)가 있으면 거기서 바로 읽고, 없으면 적재할 때 저장해둔 값(Snapshot)을 돌려준다.
    /// </summary>
    internal abstract class ACMPropertyObject
    {
        /// <summary>
        /// Per-instance store filled by Snapshot. Afterwards every key of Readers is present,
        /// possibly with a null value.
        /// </summary>
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>
        /// Should return the same table for the object's whole life, since Snapshot and P both
        /// index it.
        /// </summary>
        protected abstract Dictionary<string, ACMPropertyReader> Readers { get; }

        /// <summary>지금 열려 있는 액세스 개체. 없으면 null.</summary>
        protected virtual object Live { get { return null; } }

        /// <summary>표의 모든 속성을 obj에서 읽어 저장한다.</summary>
        protected void Snapshot(object obj)
        {
            // The property-name set is read once and shared by all readers. Calling Snapshot again
            // overwrites every stored value.
            HashSet<string> names = ACMProperty.GetPropertyNames(obj);
            foreach (KeyValuePair<string, ACMPropertyReader> kv in Readers)
                values[kv.Key] = kv.Value.Read(obj, names);
        }

        protected string P([CallerMemberName] string name = null)
        {
            // Live is evaluated once per call. For a control that means an open-document lookup on
            // every property get, so two reads of the same getter can differ.
            object live = Live;
            if (live != null)
                return Readers[name].Read(live, null);

            string value;
            // On the snapshot path an unknown name simply returns null, the same as a property the
            // object did not have.
            return values.TryGetValue(name, out value) ? value : null;
        }
    }
}
