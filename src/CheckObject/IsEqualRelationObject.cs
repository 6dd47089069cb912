using Microsoft.Office.Interop.Access;
namespace AccessCM2007.CheckObject
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;


    /// <summary>
    /// 테이블 간의 관계에 대한 속성이 모두 일치하는지 체크하는 객체입니다.
    /// </summary>
    class IsEqualRelationObject : ICheckObject
    {
        /// <summary>
        /// 테이블 간의 관계에 대한 속성이 모두 일치하는지 체크하는 객체입니다.
        /// </summary>
        /// <param name="src">비교 대상의 정답</param>
        /// <param name="dest">비교 대상의 사본</param>
        /// <param name="args">인자 목록</param>
        /// <param name="comment">반환되는 검사 결과 메시지</param>
        /// <returns>관계에 대한 속성이 모두 일치하면 참, 그렇지 않으면 거짓</returns>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // Arguments: two table names, a field name, then one flag per ItemNames entry, six
            // in all.
            if (args.Length < 3 + ItemNames.Length)
            {
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");
            }

            // 테이블 정보
            string foreign_table = args[0];
            string table = args[1];
            string field_name = args[2];

            // 속성 체크 여부
            bool[] is_checks = new bool[ItemNames.Length];
            for (int i = 0; i < is_checks.Length; ++i)
            {
                // Convert.ToBoolean accepts "True" or "False" in any case. Other text throws
                // FormatException, which the catch below does not handle.
                is_checks[i] = Convert.ToBoolean(args[i + 3]);
            }

            try
            {
                // Access 개체 찾기
                ACMRelation src_rel = src.FindRelation(table, foreign_table, field_name);
                if (src_rel == null)
                {
                    // A relation missing from the answer is bad check data and uses
                    // InvalidCheckDataException. One missing from the copy is a CheckException
                    // whose text becomes the feedback.
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_RELATION, foreign_table, field_name, table));
                }

                // Both lookups pass args[1] before args[0], so the answer and the copy are
                // searched with the same argument order.
                ACMRelation dest_rel = dest.FindRelation(table, foreign_table, field_name);
                if (dest_rel == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_RELATION, foreign_table, field_name, table));
                }

                // 속성 체크
                for (int i = 0; i < is_checks.Length; ++i)
                {
                    if (is_checks[i])
                    {
                        // PropNames[i] must name a bool property of ACMRelation, because the cast
                        // throws for any other type. ItemNames, PropNames and the flag order in
                        // args must stay index-aligned.
                        bool src_value = (bool)typeof(ACMRelation).GetProperty(PropNames[i]).GetValue(src_rel, null);
                        bool dest_value = (bool)typeof(ACMRelation).GetProperty(PropNames[i]).GetValue(dest_rel, null);

                        if (src_value != dest_value)
                        {
                            // {4} follows the answer value. When the answer sets the option, the
                            // text is EXCEPTION_INVALID_YES ("not set"); otherwise it is
                            // EXCEPTION_INVALID_NO. Example: answer IsEnforce true and copy false
                            // gives "...항상 참조 무결성 유지를 설정하지 않았습니다."
                            throw new CheckException(String.Format(
                                EXCEPTION_MSG_PROPERTY_VALUE_INVALID,
                                new object[] { foreign_table, field_name, table, ItemNames[i], src_value ? EXCEPTION_INVALID_YES : EXCEPTION_INVALID_NO }));
                        }
                    }
                }

                // Checking stops at the first differing property, so only one difference is
                // reported.
                comment = String.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                comment = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 정답 파일에 관계가 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_RELATION = "<{0}> 테이블의 '{1}' 필드가 <{2}> 테이블을 참조하는 관계가 정답 파일에 없습니다.";


        /// <summary>
        /// 검사 파일에 관계가 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_RELATION = "<{0}> 테이블의 '{1}' 필드가 <{2}> 테이블을 참조하는 관계가 없습니다.";


        /// <summary>
        /// 속성 값이 일치하지 않을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "정답과 달리 <{0}> 테이블의 '{1}' 필드의 <{2}> 테이블에 대해 {3}를 {4}";


        /// <summary>
        /// YesNo에서 '아니오'일 때의 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_INVALID_YES = "설정하지 않았습니다.";


        /// <summary>
        /// YesNo에서 '예'일 때의 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_INVALID_NO = "설정했습니다.";


        /// <summary>
        /// 설정 항목 이름
        /// </summary>
        static string[] ItemNames =
        {
            "항상 참조 무결성 유지",
            "관련 필드 모두 업데이트",
            "관련 레코드 모두 삭제"
        };


        /// <summary>
        /// 설정 항목과 실제 다른 속성 이름
        /// </summary>
        static string[] PropNames =
        {
            "IsEnforce",
            "IsAllUpdate",
            "IsAllDelete"
        };
    }


    /// <summary>
    /// 쿼리가 동일한지 체크하는 객체입니다.
    /// </summary>
    class IsEqualQueryObject : ICheckObject
    {
        /// <summary>
        /// 쿼리가 동일한지 체크하는 객체입니다.
        /// </summary>
        /// <param name="src">비교 대상의 정답</param>
        /// <param name="dest">비교 대상의 사본</param>
        /// <param name="args">인자 목록</param>
        /// <param name="comment">반환되는 검사 결과 메시지</param>
        /// <returns>쿼리가 같으면 참, 그렇지 않으면 거짓</returns>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            if (args.Length < 1)
            {
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");
            }

            string query_name = args[0];

            try
            {
                // 쿼리 체크
                ACMQueryDef src_query_def = src.GetQueryDef(query_name);
                if (src_query_def == null)
                {
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_QUERY, query_name));
                }
                ACMQueryDef dest_query_def = dest.GetQueryDef(query_name);
                if (dest_query_def == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_QUERY, query_name));
                }

                string src_text = string.Empty;
                string dest_text = string.Empty;
                // src_text is the marked answer text and dest_text the marked copy text. The
                // message shows the copy first, then the answer, and both carry <span> markup.
                if (!IsEqualQuery(src_query_def.SQL, dest_query_def.SQL, out src_text, out dest_text))
                {
                    throw new CheckException(
                        string.Format(EXCEPTION_MSG_INVALID_QUERY, query_name, dest_text, src_text));
                }

                comment = String.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                comment = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Compares tokens strictly by position, with no realignment, so one extra or missing token
        /// marks every later token as different. Returns true only when both lists have the same
        /// length and equal tokens. Both output texts wrap differing tokens in &lt;span&gt; and
        /// follow every token with a space.
        /// </summary>
        bool IsEqualQuery(string _srcQuery, string _destQuery, out string _szSrcText, out string _szDestText)
        {
            // Set to true on the first difference found; the method returns its negation.
            bool isDifferent = false;
            StringBuilder sbSrc = new StringBuilder();
            StringBuilder sbDest = new StringBuilder();

            string[] szSrcTokens = SplitQuery(_srcQuery);
            string[] szDestTokens = SplitQuery(_destQuery);
            for (int i = 0; i < szSrcTokens.Length; i++)
            {
                // When the copy runs out first, the remaining answer tokens are marked in the
                // answer text, and the copy text keeps only what was built so far. Example: answer
                // "SELECT a FROM t" with copy "SELECT a" gives answer text "SELECT a
                // <span>FROM</span> <span>t</span> " and copy text "SELECT a ".
                if (i >= szDestTokens.Length)
                {
                    for (int j = i; j < szSrcTokens.Length; j++)
                        sbSrc.Append(string.Format("<span>{0}</span> ", szSrcTokens[j]));
                    _szSrcText = sbSrc.ToString();
                    _szDestText = sbDest.ToString();
                    return false;
                }
                // String inequality is ordinal and case-sensitive, so "select" and "SELECT" count
                // as different.
                if (szSrcTokens[i] != szDestTokens[i])
                {
                    sbDest.Append(string.Format("<span>{0}</span> ", szDestTokens[i]));
                    isDifferent = true;
                }
                else
                    sbDest.Append(string.Format("{0} ", szDestTokens[i]));
                // Mismatches are marked only in the copy text; the answer text shows each answer
                // token as is.
                sbSrc.Append(string.Format("{0} ", szSrcTokens[i]));
            }

            // Extra trailing copy tokens are marked in the copy text and count as a difference.
            if (szSrcTokens.Length < szDestTokens.Length)
            {
                for (int i = szSrcTokens.Length; i < szDestTokens.Length; i++)
                    sbDest.Append(string.Format("<span>{0}</span> ", szDestTokens[i]));
                isDifferent = true;
            }
            _szSrcText = sbSrc.ToString();
            _szDestText = sbDest.ToString();
            return !isDifferent;
        }

        /// <summary>
        /// Tokenizes SQL text for a position-by-position comparison. A space or "\r\n" only ends a
        /// token. "(", ")", ",", "=", "&gt;" and "&lt;" end a token and are also kept as tokens of
        /// their own. A run of separators never yields an empty token. Example: "SELECT a,b FROM t
        /// WHERE x&gt;=1" gives SELECT, a, ",", b, FROM, t, WHERE, x, "&gt;", "=", 1. A tab or a
        /// lone "\n" stays inside a token, and quoted text is split at each space.
        /// </summary>
        string[] SplitQuery(string _query)
        {
            string[] szSep = new string[]{" ", "(", ")", ",", "\r\n","=",">","<"};
            List<string> lstResult = new List<string>();
            int offset = 0;
            for (int i = 0; i < _query.Length; i++)
            {
                foreach (string sep in szSep)
                {
                    // Separators are tried in array order at each position. Only "\r\n" is longer
                    // than one character; a lone "\r" or "\n" does not match.
                    if ((i + sep.Length <= _query.Length) && (_query.Substring(i, sep.Length) == sep))
                    {
                        if (offset == i)
                        {
                            if ((sep != " ") && (sep != "\r\n"))
                                lstResult.Add(sep);
                            offset = i + sep.Length;
                            // Together with the loop's ++i, this moves i past the whole separator,
                            // so the "\n" of "\r\n" is not examined again.
                            i += (sep.Length - 1);
                            break;
                        }
                        else
                        {
                            lstResult.Add(_query.Substring(offset, i - offset));
                            if ((sep != " ") && (sep != "\r\n"))
                                lstResult.Add(sep);
                            offset = i + sep.Length;
                            i += (sep.Length - 1);
                            break;
                        }
                    }
                }
            }
            // Text after the last separator becomes the final token. An empty query gives an empty
            // array.
            if (offset < _query.Length)
                lstResult.Add(_query.Substring(offset, _query.Length - offset));
            return lstResult.ToArray();
        }

        string Diff(string _src, string _dest)
        {
            //비교할 문자열을 해당하는 자료구조로 변환한다
            string[] _s = Split(_src, false, new string[] { " " });
            string[] _d = Split(_dest, false, new string[] { " " });
            //diff 객체 생성
            uint offset; //offset에는 _s와 _d가 얼마나 다른지를 나타낸다
            PlumberryCustom.Difference.EditScript[] es = PlumberryCustom.Difference.Diff(_s, _d, out offset); //변경되는 추가, 제거, 변경에 대한 정보는 EditScipt 배열에 들어 있음.

            //변경되는 형태에 대한 정보를 저장하는 배열
            var patterns = PlumberryCustom.Patternizer.Patternize(_s, _d, es);

            /* 여기서부터 실제 패치를 진행
             * 이제부터 같지 않은 문자열에 대해서만 실행이 진행 됨.
             * 즉, 위에서 계산한 변경된 값에 대한 정보를 이용하여
             * 패치를 진행한다.
             */

            StringBuilder sb = new StringBuilder(_d.Length * 4);

            int patchIndex = _d.Length - 1;
            foreach (var pattern in patterns)
            {
                if (pattern.HasInvalid)
                {
                    for (int i = patchIndex; i > pattern.MaxIndex; --i)
                    {
                        sb.Insert(0, _d[i]);
                    }
                    patchIndex = pattern.MinIndex - 1;

                    switch (pattern.Type)
                    {
                        case PlumberryCustom.PatternType.Remove:
                            sb.Insert(0, string.Format("<span>{0}</span>", pattern.RemoveValue) + "\r\n");
                            break;

                        case PlumberryCustom.PatternType.RemoveEnd:
                            sb.Insert(0, "<span>" + pattern.RemoveValue + "</span>");
                            break;

                        case PlumberryCustom.PatternType.InsertEnd:
                            break;

                        case PlumberryCustom.PatternType.Replace:
                            sb.Insert(0, pattern.RemoveValue.Replace(" ", "<span> </span>"));
                            break;

                        case PlumberryCustom.PatternType.ReplaceEndToInsert:
                            sb.Insert(0, string.Format("<span>{0}</span>", pattern.RemoveValue));
                            break;

                        case PlumberryCustom.PatternType.ReplaceEndToRemove:
                            sb.Insert(0, string.Format("<span>{0}</span>", pattern.RemoveValue));
                            break;
                    }
                }
                else if (pattern.Type == PlumberryCustom.PatternType.Insert)
                {
                    for (int i = patchIndex; i > pattern.Position; --i)
                    {
                        sb.Insert(0, _d[i]);
                    }
                    patchIndex = pattern.Position;
                }
            }

            for (int i = patchIndex; i >= 0; --i)
            {
                sb.Insert(0, _d[i]);
            }

            return sb.ToString();
        }


        /// <summary>
        /// With _isRemoveSep true, String.Split drops the separators and any empty entries.
        /// Otherwise each separator is kept as its own token, so joining the result reproduces the
        /// input. Example: Split("a  b", false, " ") gives "a", " ", " ", "b".
        /// </summary>
        public string[] Split(string _string, bool _isRemoveSep, params string[] _sep)
        {
            if (_isRemoveSep)
            {
                return _string.Split(_sep, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                List<string> lstResult = new List<string>();
                int offset = 0;
                for (int i = 0; i < _string.Length; i++)
                {
                    foreach (string sep in _sep)
                    {
                        if ((i + sep.Length <= _string.Length) && (_string.Substring(i, sep.Length) == sep))
                        {
                            if (offset == i)
                            {
                                lstResult.Add(sep);
                                offset = i + sep.Length;
                                i += (sep.Length - 1);
                                break;
                            }
                            else
                            {
                                lstResult.Add(_string.Substring(offset, i - offset));
                                lstResult.Add(sep);
                                offset = i + sep.Length;
                                i += (sep.Length - 1);
                                break;
                            }
                        }
                    }
                }
                if (offset < _string.Length)
                    lstResult.Add(_string.Substring(offset, _string.Length - offset));
                return lstResult.ToArray();
            }
        }



        /// <summary>
        /// 정답 파일에 쿼리가 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_QUERY = "{0} 쿼리가 정답 파일에 없습니다. 테이블 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 사본에 쿼리가 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_QUERY = "'{0}' 쿼리가 없습니다.";


        /// <summary>
        /// 쿼리가 일치하지 않을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_INVALID_QUERY = "{0} 쿼리('{1}')가 정답('{2}')과 다릅니다.";

    }


    /// <summary>
    /// 폼의 속성이 일치하는지 체크하는 객체입니다.
    /// </summary>
    class IsEqualFormObject : ICheckObject
    {
        /// <summary>
        /// 폼의 속성이 일치하는지 체크하는 객체입니다.
        /// </summary>
        /// <param name="src">비교 대상의 정답</param>
        /// <param name="dest">비교 대상의 사본</param>
        /// <param name="args">0: 폼 이름, 1 ~: 속성 체크 여부, 마지막: 검사에 실패했을 때 출력하는 메시지</param>
        /// <param name="comment">반환되는 검사 결과 메시지</param>
        /// <returns>폼의 속성이 모두 일치하면 참, 그렇지 않으면 거짓</returns>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // Arguments: form name, one flag per ItemNames entry, then a failure message at index
            // 1 + ItemNames.Length. With the 66 entries here, that means at least 68 arguments,
            // with the message at args[67].
            if (args.Length < 2 + ItemNames.Length)
            {
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");
            }

            string form_name = args[0];

            // 속성 체크 여부
            bool[] is_checks = new bool[ItemNames.Length];
            for (int i = 0; i < is_checks.Length; ++i)
            {
                is_checks[i] = Convert.ToBoolean(args[i + 1]);
            }
            string fail_message = args[1 + ItemNames.Length];

            try
            {
                ACMForm src_form = src.GetForm(form_name);
                if (src_form == null)
                {
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_FORM, form_name));
                }
                ACMForm dest_form = dest.GetForm(form_name);
                if (dest_form == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_FORM, form_name));
                }

                // 속성 체크
                for (int i = 0; i < is_checks.Length; ++i)
                {
                    if (is_checks[i])
                    {
                        // Values are read as strings. A property whose value is not a string reads
                        // as null on both sides and so compares equal.
                        string src_value = typeof(ACMForm).GetProperty(PropNames[i]).GetValue(src_form, null) as string;
                        string dest_value = typeof(ACMForm).GetProperty(PropNames[i]).GetValue(dest_form, null) as string;

                        // The comparison is ordinal, so null and an empty string differ, as do
                        // values that differ only in case.
                        if (src_value != dest_value)
                        {
                            throw new CheckException(String.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, ItemNames[i], dest_value, src_value));
                        }
                    }
                }

                comment = String.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                // A non-empty custom message replaces every copy-side failure text, including a
                // missing form.
                comment = (!String.IsNullOrEmpty(fail_message))? fail_message :ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 정답 파일에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_FORM = "{0} 폼이 정답 파일에 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 사본에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_FORM = "'{0}' 폼이 없습니다.";


        /// <summary>
        /// 속성 값이 일치하지 않을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 속성의 값('{1}')이 정답('{2}')과 다릅니다.";


        /// <summary>
        /// 설정 항목 이름
        /// </summary>
        static string[] ItemNames =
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
        /// 설정 항목과 실제 다른 속성 이름
        /// </summary>
        static string[] PropNames =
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
    }


    /// <summary>
    /// 폼 안에 있는 컨트롤에서 서식에 관련된 속성이 일치하는지 체크하는 객체입니다.
    /// </summary>
    class IsEqualControlFormatInFormObject : ICheckObject
    {
        /// <summary>
        /// 폼 안에 있는 컨트롤에서 서식에 관련된 속성이 일치하는지 체크하는 객체입니다.
        /// </summary>
        /// <param name="src">비교 대상의 정답</param>
        /// <param name="dest">비교 대상의 사본</param>
        /// <param name="args">0: 폼 이름, 1: 컨트롤 이름, 2 ~: 속성 체크 여부</param>
        /// <param name="comment">반환되는 검사 결과 메시지</param>
        /// <returns>폼 안에 있는 컨트롤에서 서식에 관련된 속성이 모두 일치하면 참, 그렇지 않으면 거짓</returns>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // Arguments: form name, comma-separated control names, then one flag per ItemNames
            // entry.
            if (args.Length < 2 + ItemNames.Length)
            {
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");
            }

            // 폼 이름
            string form_name = args[0];

            // 컨트롤 이름
            string control_names = args[1];

            // 속성 체크 여부
            bool[] is_checks = new bool[ItemNames.Length];
            for (int i = 0; i < is_checks.Length; ++i)
            {
                is_checks[i] = Convert.ToBoolean(args[i + 2]);
            }

            try
            {
                bool by_caption = false;
                ACMForm src_form = src.GetForm(form_name);
                if (src_form == null)
                {
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_FORM, form_name));
                }
                ACMForm dest_form = dest.GetForm(form_name);
                if (dest_form == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_FORM, form_name));
                }

                // Names are split on ',' without trimming, so "a, b" looks up " b". An empty
                // argument yields one empty name.
                string[] controls = control_names.Split(',');
                foreach (string control_name in controls)
                {
                    // Reset for each control, so a caption match for one control does not carry
                    // over to the next.
                    by_caption = false;
                    // A name is tried first as a control name in the answer, then as a caption.
                    // The copy is searched by the same key the answer matched on and is never
                    // tried by the other key.
                    ACMControl src_control = src_form.GetControl(control_name);
                    if (src_control == null)
                    {
                        src_control = src_form.GetControlByCaption(control_name);
                        if (src_control == null)
                        {
                            throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, form_name, control_name));
                        }
                        by_caption = true;
                    }
                    ACMControl dest_control = (!by_caption)? dest_form.GetControl(control_name) : dest_form.GetControlByCaption(control_name);
                    if (dest_control == null)
                    {
                        // The message names the key that was used, either control name or caption.
                        throw new CheckException(String.Format((!by_caption) ? EXCEPTION_MSG_NO_CONTROL : EXCEPTION_MSG_NO_CONTROL_CAPTION, form_name, control_name));
                    }
                    // 속성 체크
                    for (int i = 0; i < is_checks.Length; ++i)
                    {
                        if (is_checks[i])
                        {
                            string src_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(src_control, null) as string;
                            string dest_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(dest_control, null) as string;
                            if (src_value != dest_value)
                            {
                                // The first differing property of any listed control ends the
                                // check, and later controls are not examined.
                                throw new CheckException(String.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID,
                                    control_name, ItemNames[i], dest_value, src_value));
                            }
                        }
                    }
                }

                comment = String.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                comment = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 정답 파일에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_FORM = "정답 파일에 {0} 폼이 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 정답 파일에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "정답 파일에 {0} 폼에 {1} 컨트롤이 없습니다. 컨트롤 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 사본에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_FORM = "{0} 폼이 없습니다.";


        /// <summary>
        /// 사본에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_CONTROL = "{0} 폼에 {1} 컨트롤이 없습니다.";


        /// <summary>
        /// 사본에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_CONTROL_CAPTION = "{0} 폼에 캡션이 {1}인 컨트롤이 없습니다.";


        /// <summary>
        /// 속성 값이 일치하지 않을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 컨트롤의 {1} 속성('{2}')이 정답('{3}')과 다릅니다.";


        /// <summary>
        /// 속성얼 설정 항목 이름
        /// </summary>
        static string[] ItemNames =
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
            "페이지 머리글 및 페이지 바닥글 표시"
        };


        /// <summary>
        /// 설정 항목과 실제 다른 속성 이름
        /// </summary>
        static string[] PropNames =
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
            "IsShowPageHeaderAndPageFooter"
        };
    }


    /// <summary>
    /// 폼 안에 있는 컨트롤에서 데이터,기타 관련된 속성이 일치하는지 체크하는 객체입니다.
    /// </summary>
    class IsEqualControlDataAndEtcInFormObject : ICheckObject
    {
        /// <summary>
        /// 폼 안에 있는 컨트롤에서 데이터,기타 관련된 속성이 일치하는지 체크하는 객체입니다.
        /// </summary>
        /// <param name="src">비교 대상의 정답</param>
        /// <param name="dest">비교 대상의 사본</param>
        /// <param name="args">0: 폼 이름, 1: 컨트롤 이름, 2 ~: 속성 체크 여부</param>
        /// <param name="comment">반환되는 검사 결과 메시지</param>
        /// <returns>폼 안에 있는 컨트롤에서 데이터,기타 관련된 속성이 모두 일치하면 참, 그렇지 않으면 거짓</returns>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            if (args.Length < 2 + ItemNames.Length)
            {
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");
            }

            // 폼 이름
            string form_name = args[0];

            // 컨트롤 이름
            string control_names = args[1];

            // 속성 체크 여부
            bool[] is_checks = new bool[ItemNames.Length];
            for (int i = 0; i < is_checks.Length; ++i)
            {
                is_checks[i] = Convert.ToBoolean(args[i + 2]);
            }

            try
            {
                bool by_caption = false;
                ACMForm src_form = src.GetForm(form_name);
                if (src_form == null)
                {
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_FORM, form_name));
                }
                ACMForm dest_form = dest.GetForm(form_name);
                if (dest_form == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_FORM, form_name));
                }

                // Lookup follows the same rules as the format check: split on ',' without
                // trimming, name first, then caption, with the copy searched by the key the answer
                // matched on.
                string[] controls = control_names.Split(',');
                foreach (string control_name in controls)
                {
                    by_caption = false;
                    ACMControl src_control = src_form.GetControl(control_name);
                    if (src_control == null)
                    {
                        src_control = src_form.GetControlByCaption(control_name);
                        if (src_control == null)
                        {
                            throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, form_name, control_name));
                        }
                        by_caption = true;
                    }   
                    ACMControl dest_control = (!by_caption)? dest_form.GetControl(control_name) : dest_form.GetControlByCaption(control_name);
                    if (dest_control == null)
                    {
                        throw new CheckException(String.Format((!by_caption) ? EXCEPTION_MSG_NO_CONTROL : EXCEPTION_MSG_NO_CONTROL_CAPTION, form_name, control_name));
                    }
                    // 속성 체크
                    for (int i = 0; i < is_checks.Length; ++i)
                    {
                        if (is_checks[i])
                        {
                            string src_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(src_control, null) as string;
                            string dest_value = typeof(ACMControl).GetProperty(PropNames[i]).GetValue(dest_control, null) as string;
                            // The comparison is ordinal and value-based on the string reads. A
                            // non-string value reads as null on both sides.
                            if (src_value != dest_value)
                            {
                                // The special case is keyed on the display label, not the property
                                // name. Renaming this ItemNames entry turns it off.
                                if (ItemNames[i] == "컨트롤 원본")
                                {
                                    // Only for the "컨트롤 원본" item, and only when both values start
                                    // with "=Switch", is a mismatch retried as an unordered
                                    // comparison of the Switch arguments. Any other difference in
                                    // this property still fails.
                                    if (src_value != null && dest_value != null && src_value.StartsWith("=Switch") && dest_value.StartsWith("=Switch"))
                                    {
                                        // The arguments are the text between the first '(' and the
                                        // last ')', split on ','. For example,
                                        // "=Switch([a]>1,\"X\",True,\"Y\")" gives the four parts
                                        // [a]>1, "X", True and "Y".
                                        string[] src_parts = src_value.Substring(src_value.IndexOf('(') + 1, src_value.LastIndexOf(')') - src_value.IndexOf('(') - 1).Split(new char[] { ',' }); //첫 '('와 마지막 ')' 사이의 문자열을 , 기준으로 나누면 ,로 구분된 항목이 모두 나온다
                                        string[] dest_parts = dest_value.Substring(dest_value.IndexOf('(') + 1, dest_value.LastIndexOf(')') - dest_value.IndexOf('(') - 1).Split(new char[] {','});
                                        int iCount = 0;
                                        List<string> src_rest = src_parts.ToList();
                                        //사본의 항목 중 정답에 있는 항목 수를 세어서 항목 구성이 같으면 맞는 값으로 처리해줘서 불필요하게 감점하지 않는다.
                                        foreach(string str in dest_parts)
                                        {
                                            // Each copy part takes one answer part not yet taken
                                            // and adds one. Copy parts not in the answer, or
                                            // repeated more often than there, add nothing. The
                                            // match is exact, so a space after a comma makes a
                                            // part differ.
                                            if (src_rest.Remove(str))
                                                iCount++;
                                        }
                                        // Example: answer parts [a]>1, "X", True, "Y" and copy
                                        // "=Switch(True,\"Y\",[a]>1,\"X\")" count 4 of 4, so the
                                        // reordered copy passes. The continue moves on to the next
                                        // property and skips the throw below.
                                        if (iCount == src_parts.Length && dest_parts.Length == src_parts.Length) //정답의 항목 수만큼 일치하고 항목 수가 같으면 OK
                                            continue;
                                    } 
                                }
                                throw new CheckException(
                                    String.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, control_name, ItemNames[i], dest_value, src_value));
                            }
                        }
                    }
                }

                comment = String.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                comment = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 정답 파일에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_FORM = "정답 파일에 {0} 폼이 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 정답 파일에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "정답 파일에 {0} 폼에 {1} 컨트롤이 없습니다. 컨트롤 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 사본에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_FORM = "{0} 폼이 없습니다.";


        /// <summary>
        /// 사본에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_CONTROL = "{0} 폼에 {1} 컨트롤이 없습니다.";


        /// <summary>
        /// 사본에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_CONTROL_CAPTION = "{0} 폼에 캡션이 {1}인 컨트롤이 없습니다.";


        /// <summary>
        /// 속성 값이 일치하지 않을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 컨트롤의 {1} 속성('{2}')이 정답('{3}')과 다릅니다.";


        /// <summary>
        /// 속성얼 설정 항목 이름
        /// </summary>
        static string[] ItemNames =
        {
            "컨트롤 종류",
            "원본 개체",
            "기본 필드 연결",
            "하위 필드 연결",
            "컨트롤 원본",
            "행 원본",
            "행 원본 유형",
            "바운드 열",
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
            "태그",
            "값"
        };


        /// <summary>
        /// 설정 항목과 실제 다른 속성 이름
        /// </summary>
        static string[] PropNames =
        {
            "ControlType",
            "SourceObject",
            "LinkMasterFields",
            "LinkChildFields",
            "ControlSource",
            "RowSource",
            "RowSourceType",
            "BoundColumn",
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
            "Tag",
            "Value"
        };
    }


    /// <summary>
    /// 폼 안에 있는 컨트롤이 이벤트를 정상적으로 수행하는지 검사하는 객체입니다.
    /// </summary>
    class CanWorkControlEventInFormObject : ICheckObject
    {
        /// <summary>
        /// 폼 안에 있는 컨트롤이 이벤트를 정상적으로 수행하는지 검사하는 객체입니다.
        /// </summary>
        /// <param name="src">비교 대상의 정답</param>
        /// <param name="dest">비교 대상의 사본</param>
        /// <param name="args">0: 폼 이름, 1: 컨트롤 이름, 2: 이벤트, 3: 검사 기능, 4: 검사 기능의 인자</param>
        /// <param name="comment">반환되는 검사 결과 메시지</param>
        /// <returns>폼 안에 있는 컨트롤이 이벤트를 정상적으로 수행하면 참, 그렇지 않으면 거짓</returns>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // Arguments: form name, control name, event property name, then the EventFunction
            // check to run afterwards (such as "폼 열기") and its comma-separated arguments.
            if (args.Length < 5)
            {
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");
            }

            // 폼 이름
            string form_name = args[0];

            // 컨트롤 이름
            string control_name = args[1];

            //이벤트
            string event_name = args[2];

            //검사 기능
            string check_function = args[3];

            //검사 기능의 인자
            string check_args = args[4];

            try
            {
                ACMForm src_form = src.GetForm(form_name);
                if (src_form == null)
                {
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_FORM, form_name));
                }
                // The answer control is found by name only, with no caption fallback. The answer
                // file is used only to confirm the control exists; the event runs only in the
                // copy.
                ACMControl src_control = src_form.GetControl(control_name);
                if (src_control == null)
                {
                    throw new InvalidCheckDataException(String.Format(EXCEPTION_MSG_NO_SOURCE_CONTROL, form_name, control_name));
                }

                ACMForm dest_form = dest.GetForm(form_name);
                if (dest_form == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_FORM, form_name));
                }
                ACMControl dest_control = dest_form.GetControl(control_name);
                if (dest_control == null)
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_CONTROL, form_name, control_name));
                }

                // event_name must be the exact name of a string property of ACMControl. GetProperty
                // returns null for an unknown name, and the call then throws
                // NullReferenceException, which the CheckException handler does not catch.
                string strEvent = typeof(ACMControl).GetProperty(event_name).GetValue(dest_control, null) as string;

                // An empty or missing handler property is reported as an event that was not
                // written.
                if (string.IsNullOrEmpty(strEvent))
                {
                    throw new CheckException(String.Format(EXCEPTION_MSG_NO_EVENT, control_name, event_name));
                }
                switch(event_name)
                {
                    case "OnDblClick":
                        // Only OnDblClick gets an argument of 0 appended to the text handed to
                        // RunEvent. Other events are passed exactly as read from the property.
                        strEvent += "(0)";
                        break;
                }

                // acFormPropertySettings opens the form in the data mode its own properties
                // define.
                dest.Application.DoCmd.OpenForm(
                    form_name, AcFormView.acNormal, Type.Missing, Type.Missing,
                    AcFormOpenDataMode.acFormPropertySettings, AcWindowMode.acWindowNormal, Type.Missing);
                // Forms[0] is taken to be the form just opened, so this relies on no other form
                // being open in the copy's Access instance.
                Form dest_Acc_form = dest.Application.Forms[0];
                Module dest_Module = dest_Acc_form.Module;

                string run_error = string.Empty;
                // A true result from RunEvent is treated as a failure, with run_error as the error
                // text.
                if (AccessCM.RunEvent(dest.Application, dest_Module, strEvent, out run_error))
                {
                    throw new CheckException(
                        String.Format(EXCEPTION_MSG_EVENT_ERROR, control_name, event_name, run_error));
                }


                string err;
                // After the event runs, EventFunction.Check runs check_function with check_args in
                // the open application, and its error text becomes the feedback.
                if (!EventFunction.Check(dest.Application, check_function, check_args, out err))
                {
                    throw new CheckException(err);
                }

                // acSaveNo closes without saving, so changes made while the event ran are not kept
                // in the copy.
                dest.Application.DoCmd.Close(AcObjectType.acForm, form_name, AcCloseSave.acSaveNo);

                AccessCM.CloseAll(dest.Application);

                comment = String.Empty;
                return true;
            }
            catch (CheckException ex)
            {
                // Only CheckException reaches this cleanup. Any other exception leaves the form
                // open.
                AccessCM.CloseAll(dest.Application);
                comment = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 정답 파일에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_FORM = "정답 파일에 {0} 폼이 없습니다. 폼 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 정답 파일에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_SOURCE_CONTROL = "정답 파일에 {0} 폼에 컨트롤이 없습니다. 컨트롤 이름을 제대로 입력했는지 확인해보기 바랍니다.";


        /// <summary>
        /// 사본에 폼이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_FORM = "{0} 폼이 없습니다.";


        /// <summary>
        /// 사본에 컨트롤이 없을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_CONTROL = "{0} 폼에 {1} 컨트롤이 없습니다.";


        /// <summary>
        /// 사본에 이벤트가 작성되어 있지 않을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_NO_EVENT = "{0} 컨트롤의 {1} 이벤트가 작성되지 않았습니다.";


        /// <summary>
        /// 이벤트를 실행하는 중 오류가 발생했을 때 나타나는 예외 메시지입니다.
        /// </summary>
        const string EXCEPTION_MSG_EVENT_ERROR = "{0} 컨트롤의 {1} 이벤트를 실행하는 과정에서 오류가 발생했습니다.\r\n오류 내용: {2}";
    }
}
