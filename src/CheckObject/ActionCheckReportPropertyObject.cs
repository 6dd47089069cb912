/*
 * Grades a scenario step that compares chosen properties of an open report in the answer file and
 * the learner's file. Check takes a report name, one boolean flag per ItemNames entry and an
 * optional failure message from args. It locates the report in both files and requires an open
 * (dynamic) instance of each. For every set flag it reads the matching PropNames property from
 * both instances by reflection, and it fails on the first difference. The two name arrays are
 * parallel: index i pairs a display label with a property name on ACMDynamicReport.
 */
using System;

namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 보고서의 속성 값을 확인하는 작업을 수행하는 시나리오 액션에 대해 채점하는 클래스
    /// </summary>
    class ActionCheckReportPropertyObject : ICheckObject
    {
        #region 예외 메시지 정의
        /// <summary>
        /// Raised as InvalidCheckDataException, not CheckException, because the missing report is
        /// in the answer file.
        /// </summary>
        private const string EXCEPTION_MSG_NO_SOURCE_REPORT = "{0} 보고서가 정답 파일에 없습니다. 보고서 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_REPORT = "'{0}' 보고서가 없습니다.";
        private const string EXCEPTION_MSG_NO_OPEN_REPORT = "'{0}' 보고서가 열리지 않았습니다.";
        /// <summary>
        /// The placeholders are filled with the label, the learner value and the answer value, in
        /// that order.
        /// </summary>
        private const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 속성의 값('{1}')이 정답('{2}')과 다릅니다.";
        #endregion

        #region 보고서 속성 정의
        /// <summary>
        /// 보고서의 속성 이름을 담은 string의 배열
        /// </summary>
        private static string[] ItemNames = new string[] { "캡션", "현재 보기", "기본 보기", "폼 보기", "데이터시트 보기", "피벗 테이블 보기",
            "피벗 차트 보기", "레이아웃 보기 허용", "그림 유형", "그림", "그림 바둑판식으로 배열", "그림 맞춤", "그림 크기 조정 모드", "너비",
            "자동 가운데 맞춤", "자동 크기 조정", "화면에 맞추기", "테두리 스타일", "레코드 선택기", "탐색 단추", "탐색 캡션", "구분 선",
            "스크롤 막대", "컨트롤 상자", "닫기 단추", "최소화/최대화 단추", "이동 가능", "분할 표시 폼 크기", "분할 표시 폼 방향",
            "분할 표시 폼 분할줄", "분할 표시 폼 데이터시트", "분할 표시 폼 인쇄", "분할줄 위치 저장", "하위 데이터시트 확장", "하위 데이터시트 높이",
            "눈금 X", "눈금 Y", "인쇄 형식", "방향", "색상표 원본", "페이지 수", "레코드 원본", "레코드 집합 종류", "기본값 반입", "필터", "필터 ON",
            "로드할 때 필터링", "정렬 기준", "로드할 때 정렬", "이후 과정 대기 중", "데이터 입력", "추가 가능", "삭제 가능", "편집 가능", "필터 사용",
            "레코드 잠금", "팝업", "모달", "탭 키 전환", "리본 메뉴 이름", "도구 모음", "바로 가기 메뉴", "메뉴 모음", "바로 가기 메뉴 모음", "모듈 포함",
            "기본 용지 크기 사용", "고속 레이저 프린터 인쇄", "태그" };

        /// <summary>
        /// 보고서의 속성 이름(소스 수준)을 담은 string의 배열
        /// </summary>
        private static string[] PropNames = new string[] { "Caption", "CurrentView", "DefaultView", "IsAllowFormView", "IsAllowDatasheetView", "IsAllowPivotTableView", 
            "IsAllowPivotChartView", "IsAllowLayoutView", "PictureType", "Picture", "IsPictureTiling", "PictureAlign", "PictureSizeMode", "Width", "IsAutoCenter", "IsAutoSize", "IsFitToScreen",
            "BorderStyle", "HasRecordSelector", "HasNavigationButtons", "NavigationCaption", "HasDividingLines", "ScrollBars", "HasControlBox", "HasCloseButton",
            "MinMaxButton", "IsMoveable", "SplitFormSize", "SplitFormOrientation", "HasSplitFormSplitterBar", "SplitFormDatasheet", "SplitFormPrinting", "IsSaveSplitterBarPosition", 
            "IsSubdatasheetExpanded", "SubdatasheetHeight", "GridX", "GridY", "IsLayoutForPrint", "Orientation", "PaletteSource", "Pages",
            "RecordSource", "RecordsetType", "IsFetchDefault", "Filter", "IsFilterOn", "IsFilterOnLoad", "OrderBy", "IsOrderByOnLoad", "IsWaitForPostProcessing", "CanDataEntry",
            "IsAllowAdditions", "IsAllowDeletions", "IsAllowEdits", "IsAllowFilters", "RecordLocks", "IsPopUp", "IsModal", "Cycle", "RibbonName", "Toolbar", "IsShortcutMenu",
            "MenuBar", "ShortcutMenuBar", "HasModule", "UseDefaultPaperSize", "IsFastLaserPrinting", "Tag" };
        #endregion

        /// <summary>
        /// 채점 정보(ScenarioItem)에 지정된 인자들의 조합(args[])이 올바르게 구성되었는지 확인한다.
        /// 인자의 정보:
        /// args[0]: 보고서의 이름
        /// args[1~ItemNames.Length]: 수행할 테스트의 플래그(bool의 리터럴 형식): 판단기준이 되는 속성 정의
        /// args[1+ItemNames.Length]: 채점에 실패할 시 사용되는 메시지
        /// </summary>
        /// <param name="src">정답 액세스 파일의 ACMFile 개체</param>
        /// <param name="dest">사용자 액세스 파일의 ACMFile 개체</param>
        /// <param name="args">채점을 위해 전달된 인자 값들</param>
        /// <param name="comment">채점 결과에 대한 설명을 담을 string. 성공이면 string.Empty, 실패면 구체적인 메시지</param>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // The layout is the name, then one flag per ItemNames entry, then the message, so at
            // least ItemNames.Length + 2 entries are required; any surplus entries are ignored.
            if (args.Length < ItemNames.Length + 2)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string reportName = args[0];

            // flags[i] is parsed from args[1 + i] with Convert.ToBoolean. Text other than "True"
            // or "False" (in any letter case) throws FormatException before the try block.
            bool[] flags = new bool[ItemNames.Length];
            for (int i = 0; i < flags.Length; i++)
                flags[i] = Convert.ToBoolean(args[1 + i]);

            // The message slot follows the last flag. A non-empty value replaces the generated
            // mismatch text.
            string msg = args[1 + flags.Length];

            // Only CheckException is caught and turned into a false result; exceptions of other
            // types propagate out of Check.
            try
            {
                ACMReport srcReport = src.GetReport(reportName);
                if (srcReport == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_REPORT, reportName));

                ACMReport destReport = dest.GetReport(reportName);
                if (destReport == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_REPORT, reportName));

                #region 열린 보고서 정보
                // An unopened report in either file, including the answer file, produces the same
                // CheckException about the report not being open.
                ACMDynamicReport srcOpenReport = srcReport.GetDynamicReport();
                if (srcOpenReport == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_OPEN_REPORT, reportName));
                ACMDynamicReport destOpenReport = destReport.GetDynamicReport();
                if (destOpenReport == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_OPEN_REPORT, reportName));
                #endregion

                #region 채점
                // Each enabled index is compared in array order, and the first mismatch ends
                // grading. When no flag is set, the check passes once both open reports exist.
                for (int index = 0; index < flags.Length; index++)
                {
                    if (flags[index]) // 해당 항목을 채점
                    {
                        // The property named by PropNames[index] is read via reflection from each
                        // open report. The value is taken with 'as string', so the comparison is a
                        // case-sensitive string comparison.
                        string srcValue = typeof(ACMDynamicReport)    // Type
                            .GetProperty(PropNames[index])          //   ↘ 속성 이름, ItemNames[index]가 아니라 PropNames[index]
                            .GetValue(srcOpenReport, null) as string; //         ↘ 열린 보고서 인스턴스
                        string destValue = typeof(ACMDynamicReport)
                            .GetProperty(PropNames[index])
                            .GetValue(destOpenReport, null) as string;

                        // For example, with 태그 flagged, learner 'x', answer 'y' and an empty msg,
                        // the comment names 태그 and shows 'x' against the expected 'y'.
                        if (srcValue != destValue)
                            throw new CheckException(!string.IsNullOrEmpty(msg) ? msg :
                                string.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, ItemNames[index], destValue, srcValue));
                    }
                }
                #endregion                

                // This point is reached only after every flagged property compared equal.
                comment = string.Empty;
                return true;
            }
            catch (CheckException e)
            {
                comment = e.Message;
                return false;
            }
        }
    }
}
