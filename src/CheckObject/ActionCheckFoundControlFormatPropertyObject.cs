/*
 * Compares chosen format and layout properties of one control between the answer file and the
 * examinee's file, using a control located by an earlier check. The control paths come from static
 * HasControlObject values, which must already be set. Check splits each path on '!', resolves the
 * form or report and then the control in both files, and reads each selected property from both
 * controls by reflection. It stops at the first mismatch. Faults in the answer file or the grading
 * data throw InvalidCheckDataException. Examinee-side faults throw CheckException, which becomes a
 * false result with a comment.
 */
using WeldeniaCustom;
using System;
using System.Linq;

namespace AccessCM2007.CheckObject
{
    class ActionCheckFoundControlFormatPropertyObject : ICheckObject
    {
        /// <summary>
        /// Korean labels used only in failure messages. Entry i pairs with PropNames[i] and with
        /// the flag in args[i], so an entry must be added or removed in both arrays and in the
        /// argument data together.
        /// </summary>
        private static string[] ItemNames
            = new string[]
            {
                "형식",
                "소수 자릿수",
                "캡션",
                "그림 설명 정렬",
                "표시",
                "탭 고정 너비",
                "탭 고정 높이",
                "스타일",
                "페이지 인덱스",
                "날짜 선택 표시",
                "여러 행",
                "그림 유형",
                "그림",
                "그림 바둑판식으로 배열",
                "그림 맞춤",
                "그림 크기 조정 모드",
                "열 개수",
                "열 너비",
                "열 이름",
                "행 수",
                "목록 너비",
                "구분 문자",
                "너비",
                "높이",
                "위쪽",
                "왼쪽",
                "배경 스타일",
                "투명",
                "테마 사용",
                "배경색",
                "테두리 스타일",
                "테두리 두께",
                "테두리 색",
                "가리킨 항목 색",
                "누른 항목 색",
                "가리킨 항목 전경색",
                "누른 항목 전경색",
                "특수 효과",
                "글꼴 이름",
                "글꼴 크기",
                "맞춤",
                "글꼴 두께",
                "글꼴 밑줄",
                "글꼴 기울임꼴",
                "문자색",
                "줄 간격",
                "하이퍼링크",
                "하이퍼링크로 표시",
                "하이퍼링크 주소",
                "하이퍼링크 하위 주소",
                "하이퍼링크 대상",
                "위쪽 눈금선 스타일",
                "아래쪽 눈금선 스타일",
                "왼쪽 눈금선 스타일",
                "오른쪽 눈금선 스타일",
                "위쪽 눈금선 너비",
                "아래쪽 눈금선 너비",
                "왼쪽 눈금선 너비",
                "오른쪽 눈금선 너비",
                "위쪽 여백",
                "아래쪽 여백",
                "왼쪽 여백",
                "오른쪽 여백",
                "안쪽 여백(위쪽)",
                "안쪽 여백(아래쪽)",
                "안쪽 여백(왼쪽)",
                "안쪽 여백(오른쪽)",
                "가로 고정",
                "세로 고정",
                "확장 가능",
                "축소 가능",
                "표시 시기",
                "읽는 순서",
                "스크롤 막대 맞춤",
                "숫자 모양",
                "키보드 언어",
                "페이지 머리글 및 페이지 바닥글 표시",
                "중복 내용 숨기기"
            };

        /// <summary>
        /// Names of ACMControl properties read by reflection, in the same order as ItemNames (78
        /// each). Type.GetProperty returns null for a name with no matching public property, so
        /// each entry must match a property on ACMControl exactly.
        /// </summary>
        private static string[] PropNames
            = new string[]
            {
                "Format",
                "DecimalPlaces",
                "Caption",
                "PictureCaptionArrangement",
                "IsVisible",
                "TabFixedWidth",
                "TabFixedHeight",
                "Style",
                "PageIndex",
                "IsShowDatePicker",
                "IsMultiRow",
                "PictureType",
                "Picture",
                "IsPictureTiling",
                "PictureAlign",
                "PictureSizeMode",
                "ColumnCount",
                "ColumnWidths",
                "IsColumnHeads",
                "ListRows",
                "ListWidth",
                "SeparatorCharacters",
                "Width",
                "Height",
                "Top",
                "Left",
                "BackStyle",
                "IsTransparent",
                "IsUseTheme",
                "BackColor",
                "BorderStyle",
                "BorderWidth",
                "BorderColor",
                "HoverColor",
                "PressedColor",
                "HoverForeColor",
                "PressedForeColor",
                "SpecialEffect",
                "FontName",
                "FontSize",
                "TextAlign",
                "FontWeight",
                "IsFontUnderline",
                "IsFontItalic",
                "ForeColor",
                "LineSpacing",
                "IsHyperlink",
                "DisplayAsHyperlink",
                "HyperlinkAddress",
                "HyperlinkSubAddress",
                "HyperlinkTarget",
                "GridlineStyleTop",
                "GridlineStyleBottom",
                "GridlineStyleLeft",
                "GridlineStyleRight",
                "GridlineWidthTop",
                "GridlineWidthBottom",
                "GridlineWidthLeft",
                "GridlineWidthRight",
                "TopMargin",
                "BottomMargin",
                "LeftMargin",
                "RightMargin",
                "TopPadding",
                "BottomPadding",
                "LeftPadding",
                "RightPadding",
                "HorizontalAnchor",
                "VerticalAnchor",
                "CanGrow",
                "CanShirnk",
                "DisplayWhen",
                "ReadingOrder",
                "ScrollBarAlign",
                "NumeralShapes",
                "KeyboardLanguage",
                "IsShowPageHeaderAndPageFooter",
                "HideDuplicates"
            };

        /// <summary>
        /// The messages that mention the answer file (정답) go to InvalidCheckDataException and ask
        /// the author to fix the grading data. The others describe what is missing or different in
        /// the examinee's file.
        /// </summary>
        private const string EXCEPTION_MSG_NO_FOUND_SOURCE_CONTROL = "정답 문서에서 찾아낸 컨트롤이 없습니다. 먼저 컨트롤 존재 여부를 검사했는지 채점 데이터를 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_FOUND_CONTROL = "사용자 문서에서 찾아낸 컨트롤이 없습니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_FORM = "정답 파일에 {0} 폼이 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_REPORT = "정답 파일에 {0} 보고서가 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "정답 파일에 {0} 컨트롤이 없습니다. 컨트롤 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_FORM = "{0} 폼이 없습니다.";
        private const string EXCEPTION_MSG_NO_REPORT = "{0} 보고서가 없습니다.";
        private const string EXCEPTION_MSG_NO_CONTROL = "{0} 컨트롤이 없습니다.";
        private const string EXCEPTION_MSG_INVALID_DATA = "컨트롤에 대한 경로가 잘못됐습니다.\r\n잘못된 경로:{0}";
        private const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 속성의 값('{1}')이 정답('{2}')과 다릅니다.";

        /// <summary>
        /// args holds one boolean flag per ItemNames entry, in order, and the custom error text is
        /// always its last element. The method returns true when every selected property matches.
        /// Otherwise it returns false, and comment holds the reason.
        /// </summary>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // At least 79 arguments are required: 78 flags plus the trailing comment. With 80
            // arguments, args[78] is never read, because the comment is taken from the last one,
            // args[79].
            if (args.Length < ItemNames.Length + 1)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            bool[] selectedItems = new bool[ItemNames.Length];
            // Convert.ToBoolean on a string accepts "True" or "False" in any letter case and
            // throws FormatException for anything else. A malformed flag therefore ends the check
            // before the try block runs.
            for (int i = 0; i < selectedItems.Length; ++i)
                selectedItems[i] = Convert.ToBoolean(args[i]);
            // When this text is non-empty, it replaces every examinee-facing failure message, both
            // on a property mismatch and in the catch below.
            string errorComment = args.Last();

            try
            {
                // Both names are shared static state that a preceding control-existence check must
                // fill. An empty value means that step did not run or found nothing.
                if (string.IsNullOrEmpty(HasControlObject.FoundSourceControlName))
                    throw new InvalidCheckDataException(EXCEPTION_MSG_NO_FOUND_SOURCE_CONTROL);
                if (string.IsNullOrEmpty(HasControlObject.FoundTargetControlName))
                    throw new InvalidCheckDataException(EXCEPTION_MSG_NO_FOUND_CONTROL);

                // A path such as "FORMS!Orders!txtTotal" splits into ["FORMS", "Orders",
                // "txtTotal"]. Element 0 selects forms or reports, element 1 is the container
                // name, and the control name is read from the last element.
                string[] srcControlPath = HasControlObject.FoundSourceControlName.Split('!');
                string[] destControlPath = HasControlObject.FoundTargetControlName.Split('!');

                ACMControl srcControl = null;
                ACMControl destControl = null;

                // Only the source path's first segment decides the kind. The destination path is
                // resolved as the same kind, and its own first segment is never checked.
                switch (srcControlPath[0])
                {
                    case "FORMS":
                        ACMForm form = src.GetForm(srcControlPath[1]);
                        if (form == null)
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FORM, srcControlPath[1]));

                        ACMForm destForm = dest.GetForm(destControlPath[1]);
                        if (destForm == null)
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_FORM, destControlPath[1]));

                        // The control is looked up by the last segment, while the messages print
                        // segment 2. For the usual three-part path, these are the same element.
                        srcControl = form.GetControl(srcControlPath.Last());
                        if (srcControl == null)
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, string.Format("'{0}' 폼의 '{1}'", srcControlPath[1], srcControlPath[2])));

                        destControl = destForm.GetControl(destControlPath.Last());
                        if (destControl == null)
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_CONTROL, string.Format("'{0}' 폼의 '{1}'", destControlPath[1], destControlPath[2])));
                        break;
                    case "REPORTS":
                        ACMReport report = src.GetReport(srcControlPath[1]);
                        if (report == null)
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_REPORT, srcControlPath[1]));

                        ACMReport destReport = dest.GetReport(destControlPath[1]);
                        if (destReport == null)
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_REPORT, destControlPath[1]));

                        srcControl = report.GetControl(srcControlPath.Last());
                        if (srcControl == null)
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, string.Format("'{0}' 보고서의 '{1}'", srcControlPath[1], srcControlPath[2])));

                        destControl = destReport.GetControl(destControlPath.Last());
                        if (destControl == null)
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_CONTROL, string.Format("'{0}' 보고서의 '{1}'", destControlPath[1], destControlPath[2])));
                        break;
                    default:
                        throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_INVALID_DATA, HasControlObject.FoundSourceControlName));
                }

                // Properties are compared in array order, and only the first difference is
                // reported. Unselected entries are skipped, so if every flag is false the check
                // passes once both controls are found.
                for (int i = 0; i < selectedItems.Length; ++i)
                {
                    if (selectedItems[i])
                    {
                        // The `as string` cast turns any non-string value into null. Two nulls
                        // count as equal, but null and "" count as different.
                        string src_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(srcControl, null) as string;
                        string dest_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(destControl, null) as string;
                        // This is ordinal, case-sensitive string equality with no trimming. For
                        // example, "Arial" and "arial" fail.
                        if (src_value != dest_value)
                            throw new CheckException(!string.IsNullOrEmpty(errorComment) ? errorComment :
                                string.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, ItemNames[i], dest_value, src_value));
                    }
                }

                // Success clears the comment rather than leaving it null.
                comment = string.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                // The custom error text wins over the exception's own message, so even a missing
                // form or control is reported with the author's text when one was supplied.
                comment = string.IsNullOrEmpty(errorComment) ? ex.Message : errorComment;
                return false;
            }
        }
    }
}
