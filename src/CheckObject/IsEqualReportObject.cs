/*
 * Compares selected report-level properties between the same-named report in the answer file and
 * in the examinee's file. args[0] names the report and is followed by one boolean flag per
 * property. Each flagged property is read from both ACMReport objects by reflection and compared
 * as strings. The first mismatch yields a false result, and the comment names the property and
 * both values.
 */
using WeldeniaCustom;
using System;

namespace AccessCM2007.CheckObject
{
    class IsEqualReportObject : ICheckObject
    {
        /// <summary>
        /// 66 labels shown in mismatch messages. Index i must correspond to PropNames[i] and to the
        /// flag in args[1 + i].
        /// </summary>
        private static string[] ItemNames
            = new string[]
            {
                "캡션",
                "기본 보기",
                "폼 보기",
                "데이터시트 보기",
                "피벗 테이블 보기",
                "피벗 차트 보기",
                "레이아웃 보기 허용",
                "그림 유형",
                "그림",
                "그림 바둑판식으로 배열",
                "그림 맞춤",
                "그림 크기 조정 모드",
                "너비",
                "자동 가운데 맞춤",
                "자동 크기 조정",
                "화면에 맞추기",
                "테두리 스타일",
                "레코드 선택기",
                "탐색 단추",
                "탐색 캡션",
                "구분 선",
                "스크롤 막대",
                "컨트롤 상자",
                "닫기 단추",
                "최소화/최대화 단추",
                "이동 가능",
                "분할 표시 폼 크기",
                "분할 표시 폼 방향",
                "분할 표시 폼 분할줄",
                "분할 표시 폼 데이터시트",
                "분할 표시 폼 인쇄",
                "분할줄 위치 저장",
                "하위 데이터시트 확장",
                "하위 데이터시트 높이",
                "눈금 X",
                "눈금 Y",
                "인쇄 형식",
                "방향",
                "색상표 원본",
                "레코드 원본",
                "레코드 집합 종류",
                "기본값 반입",
                "필터",
                "필터 ON",
                "로드할 때 필터링",
                "정렬 기준",
                "로드할 때 정렬",
                "이후 과정 대기 중",
                "데이터 입력",
                "추가 가능",
                "삭제 가능",
                "편집 가능",
                "필터 사용",
                "레코드 잠금",
                "팝업",
                "모달",
                "탭 키 전환",
                "리본 메뉴 이름",
                "도구 모음",
                "바로 가기 메뉴",
                "메뉴 모음",
                "바로 가기 메뉴 모음",
                "모듈 포함",
                "기본 용지 크기 사용",
                "고속 레이저 프린터 인쇄",
                "태그"
            };

        /// <summary>
        /// ACMReport property names read through reflection, in the same order as ItemNames. Each
        /// must name an existing public property on ACMReport.
        /// </summary>
        private static string[] PropNames
            = new string[]
            {
                "Caption",
                "DefaultView",
                "IsAllowFormView",
                "IsAllowDatasheetView",
                "IsAllowPivotTableView",
                "IsAllowPivotChartView",
                "IsAllowLayoutView",
                "PictureType",
                "Picture",
                "IsPictureTiling",
                "PictureAlign",
                "PictureSizeMode",
                "Width",
                "IsAutoCenter",
                "IsAutoSize",
                "IsFitToScreen",
                "BorderStyle",
                "HasRecordSelector",
                "HasNavigationButtons",
                "NavigationCaption",
                "HasDividingLines",
                "ScrollBars",
                "HasControlBox",
                "HasCloseButton",
                "MinMaxButton",
                "IsMoveable",
                "SplitFormSize",
                "SplitFormOrientation",
                "HasSplitFormSplitterBar",
                "SplitFormDatasheet",
                "SplitFormPrinting",
                "IsSaveSplitterBarPosition",
                "IsSubdatasheetExpanded",
                "SubdatasheetHeight",
                "GridX",
                "GridY",
                "IsLayoutForPrint",
                "Orientation",
                "PaletteSource",
                "RecordSource",
                "RecordsetType",
                "IsFetchDefault",
                "Filter",
                "IsFilterOn",
                "IsFilterOnLoad",
                "OrderBy",
                "IsOrderByOnLoad",
                "IsWaitForPostProcessing",
                "CanDataEntry",
                "IsAllowAdditions",
                "IsAllowDeletions",
                "IsAllowEdits",
                "IsAllowFilters",
                "RecordLocks",
                "IsPopUp",
                "IsModal",
                "Cycle",
                "RibbonName",
                "Toolbar",
                "IsShortcutMenu",
                "MenuBar",
                "ShortcutMenuBar",
                "HasModule",
                "UseDefaultPaperSize",
                "IsFastLaserPrinting",
                "Tag"
            };

        private const string EXCEPTION_MSG_NO_SOURCE_REPORT = "{0} 보고서가 정답 파일에 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_REPORT = "'{0}' 보고서가 없습니다.";
        /// <summary>
        /// The first placeholder is the property label, the second the examinee's value, and the
        /// third the answer's value.
        /// </summary>
        private const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 속성의 값({1})이 정답({2})과 다릅니다.";

        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // This needs 67 arguments: the report name plus 66 flags. Unlike the control checks,
            // there is no trailing custom message.
            if (args.Length < ItemNames.Length + 1)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string reportName = args[0];

            bool[] selectedItems = new bool[ItemNames.Length];
            for (int i = 0; i < selectedItems.Length; ++i)
                selectedItems[i] = Convert.ToBoolean(args[1 + i]);

            try
            {
                // The report is looked up under the same name in both files, the answer first.
                ACMReport srcReport = src.GetReport(reportName);
                if (srcReport == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_REPORT, reportName));

                ACMReport destReport = dest.GetReport(reportName);
                if (destReport == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_REPORT, reportName));

                for (int i = 0; i < selectedItems.Length; ++i)
                {
                    if (selectedItems[i])
                    {
                        // Non-string values become null through `as string`, so such properties
                        // compare as equal whenever both sides yield null.
                        string src_value = typeof(ACMReport).GetProperty(PropNames[i]).GetValue(srcReport, null) as string;
                        string dest_value = typeof(ACMReport).GetProperty(PropNames[i]).GetValue(destReport, null) as string;
                        // This is exact ordinal comparison. Only the first differing property, in
                        // array order, is reported.
                        if (src_value != dest_value)
                            throw new CheckException(string.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, ItemNames[i], dest_value, src_value));
                    }
                }

                comment = string.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                // The exception's message is passed through unchanged. This check has no
                // author-supplied override text.
                comment = ex.Message;
                return false;
            }
        }
    }
}
