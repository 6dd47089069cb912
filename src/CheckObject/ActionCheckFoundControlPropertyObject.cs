/*
 * Compares chosen data and behavior properties (value, sources, validation, tab order, IME
 * settings and similar) of one control between the answer file and the examinee's file. It uses
 * the source and target control paths left in HasControlObject by an earlier existence check. The
 * paths are split on '!' and resolved through forms or reports in each file. The selected
 * ACMControl properties are then read by reflection and compared as strings, stopping at the first
 * difference. Examinee-side failures become a false result, with either the author's custom text
 * or a generated message.
 */
using WeldeniaCustom;
using System;
using System.Linq;

namespace AccessCM2007.CheckObject
{
    class ActionCheckFoundControlPropertyObject : ICheckObject
    {
        /// <summary>
        /// 45 labels for failure messages, indexed in step with PropNames and with the flags in
        /// args. Label text may repeat: "기본값" appears for both DefaultValue and IsDefault, so a
        /// message alone does not always tell which property failed.
        /// </summary>
        private static string[] ItemNames
            = new string[]
            {
                "값",
                "컨트롤 종류",
                "원본 개체",
                "기본 필드 연결",
                "하위 필드 연결",
                "컨트롤 원본",
                "행 원본",
                "행 원본 유형",
                "바운드 열",
                "누적 합계",
                "Null 선택 가능",
                "목록 값만 허용",
                "값 목록 편집 허용",
                "목록 항목 편집 폼",
                "값 목록 상속",
                "행 원본 값만 표시",
                "텍스트 형식",
                "기본값",
                "입력 마스크",
                "유효성 검사 규칙",
                "유효성 검사 텍스트",
                "검색 필터",
                "빈 마스터에 필터 사용",
                "사용 가능",
                "자동 확장",
                "잠금",
                "가리키면 표시되는 커서",
                "기본값",
                "취소",
                "데이터시트 캡션",
                "줄 바꿈 처리",
                "<Enter> 키 기능",
                "컨트롤 팁 텍스트",
                "탭 인덱스",
                "탭 정지",
                "상태 표시줄 텍스트",
                "바로 가기 메뉴 모음",
                "자동 반복",
                "자동 탭",
                "세로",
                "자동 고침 사용",
                "IME Hold",
                "IME 모드",
                "문장 입력 시스템 모드",
                "태그"
            };

        /// <summary>
        /// ACMControl property names fetched through Type.GetProperty. Each must exist with exactly
        /// this spelling, because the lookup result is used without a null check.
        /// </summary>
        private static string[] PropNames
            = new string[]
            {
                "Value",
                "ControlType",
                "SourceObject",
                "LinkMasterFields",
                "LinkChildFields",
                "ControlSource",
                "RowSource",
                "RowSourceType",
                "BoundColumn",
                "RunningSum",
                "IsTrippleState",
                "IsLimitToList",
                "IsAllowValueListEdits",
                "ListItemsEditForm",
                "IsInheritValueList",
                "IsShowOnlyRowSourceValues",
                "TextFormat",
                "DefaultValue",
                "InputMask",
                "ValidationRule",
                "ValidationText",
                "FilterLookup",
                "IsFilterOnEmptyMaster",
                "IsEnabled",
                "IsAutoExpand",
                "IsLocked",
                "IsCursorOnHover",
                "IsDefault",
                "IsCancel",
                "DatasheetCaption",
                "IsAsianLineBreak",
                "IsEnterKeyBehavior",
                "ControlTipText",
                "TabIndex",
                "IsTabStop",
                "StatusBarText",
                "ShorcutMenuBar",
                "IsAutoRepeat",
                "IsAutoTab",
                "IsVertical",
                "IsAllowAutoCorrect",
                "IsIMEHold",
                "IMEMode",
                "IMESentenceMode",
                "Tag"
            };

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
        /// Argument layout: args[0..44] are boolean flags, one per property, and the last argument
        /// is an optional custom failure text. The out comment is empty on success.
        /// </summary>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // 46 arguments are the minimum. Any arguments between the 45th flag and the final one
            // are ignored.
            if (args.Length < ItemNames.Length + 1)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            bool[] selectedItems = new bool[ItemNames.Length];
            // Each flag is parsed with Convert.ToBoolean, so "true"/"FALSE" work, but "1" or ""
            // throws FormatException before any comparison.
            for (int i = 0; i < selectedItems.Length; ++i)
                selectedItems[i] = Convert.ToBoolean(args[i]);
            // The custom text comes from the final argument, regardless of how many arguments
            // there are.
            string errorComment = args.Last();

            try
            {
                // These static names must be set by the control-existence check that runs before
                // this one. This method only reads them.
                if (string.IsNullOrEmpty(HasControlObject.FoundSourceControlName))
                    throw new InvalidCheckDataException(EXCEPTION_MSG_NO_FOUND_SOURCE_CONTROL);
                if (string.IsNullOrEmpty(HasControlObject.FoundTargetControlName))
                    throw new InvalidCheckDataException(EXCEPTION_MSG_NO_FOUND_CONTROL);

                // Both paths use the same '!'-separated layout: kind, container name, then control
                // name. For example, "REPORTS!Sales!lblTitle" names control lblTitle on report
                // Sales.
                string[] srcControlPath = HasControlObject.FoundSourceControlName.Split('!');
                string[] destControlPath = HasControlObject.FoundTargetControlName.Split('!');

                ACMControl srcControl = null;
                ACMControl destControl = null;

                // The branch is chosen from the answer path alone. Any kind other than FORMS or
                // REPORTS is treated as bad grading data.
                switch (srcControlPath[0])
                {
                    case "FORMS":
                        // In each branch the answer container is resolved before the examinee's
                        // container, so errors in the grading data surface before examinee faults.
                        ACMForm form = src.GetForm(srcControlPath[1]);
                        if (form == null)
                            throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FORM, srcControlPath[1]));

                        ACMForm destForm = dest.GetForm(destControlPath[1]);
                        if (destForm == null)
                            throw new CheckException(string.Format(EXCEPTION_MSG_NO_FORM, destControlPath[1]));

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
                
                // A property whose flag is false is never read.
                for (int i = 0; i < selectedItems.Length; ++i)
                {
                    if (selectedItems[i])
                    {
                        // Values are cast with `as string`, so a non-string value reads as null on
                        // both sides, and the two nulls compare as equal.
                        string src_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(srcControl, null) as string;
                        string dest_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(destControl, null) as string;
                        // Matching is exact and ordinal. The generated message shows the
                        // examinee's value first and the answer's value second.
                        if (src_value != dest_value)
                            throw new CheckException(!string.IsNullOrEmpty(errorComment) ? errorComment :
                                string.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, ItemNames[i], dest_value, src_value));
                    }
                }

                comment = string.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                // If the author supplied custom text, it is reported for every CheckException, not
                // just for property mismatches.
                comment = string.IsNullOrEmpty(errorComment) ? ex.Message : errorComment;
                return false;
            }
        }
    }
}
