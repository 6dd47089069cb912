/*
 * Compares selected properties of one table field between the answer file and the learner's file.
 * Check reads a table name, a field name and one entry per ItemNames item. Each entry is a boolean
 * flag, except the 유효성 검사 규칙 slot, which holds a comma-separated list of extra accepted rules and
 * turns that check on when non-empty. After finding the table and field in both files, it compares
 * each enabled property of ACMFieldDef by reflection through the parallel PropNames array. It
 * stops at the first mismatch and reports it as the comment.
 */
using System;
using Microsoft.Office.Interop.Access.Dao;

namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 지정된 구조의 필드가 존재하는지 확인하는 작업을 수행하는 시나리오 객체에 대해 채점하는 클래스
    /// </summary>
    class IsEqualFieldObject : ICheckObject
    {
        #region 예외 메시지 정의
        private const string EXCEPTION_MSG_NO_SOURCE_TABLE = "{0} 테이블 정의가 정답 파일에 없습니다. 테이블 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_TABLE = "'{0}' 테이블 정의가 없습니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_FIELD = "{0} 필드가 정답 파일에 없습니다. 필드 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_FIELD = "'{0}' 필드가 테이블에 없습니다.";
        private const string EXCEPTION_MSG_PROPERTY_VALUE_INVALID = "{0} 속성의 값('{1}')이 정답('{2}')과 다릅니다.";
        /// <summary>
        /// This message is used only for index 0 (필드 순서), which reports a position mismatch in its
        /// own wording.
        /// </summary>
        private const string EXCEPTION_MSG_ORDER_INVALID = "필드의 위치('{0}')가 정답('{1}')과 다릅니다.";
        #endregion

        #region 필드 정의
        /// <summary>
        /// The labels are parallel to PropNames; the entry at index i names the property at the
        /// same index.
        /// </summary>
        private static string[] ItemNames = new string[] { "필드 순서", "원본 테이블", "원본 필드", "데이터 형식", "크기", "형식", "계산식", 
            "결과 유형", "소수점 자리수", "입력 마스크", "캡션", "기본값", "새 값", "유효성 검사 규칙", "유효성 검사 텍스트", "필수 여부", "빈 문자열 허용",
            "인덱스", "유니코드 압축", "IME 모드", "문장 입력 시스템 모드", "텍스트 맞춤", "컨트롤 표시", "행 원본 유형", "행 원본", "바운드 열", "열 개수",
            "열 이름", "열 너비", "행 수", "목록 너비", "목록 값만 허용", "여러 값 허용", "값 목록 편집 허용", "행 원본 값만 표시" };

        private static string[] PropNames = new string[] { "Order", "SourceTable", "SourceField", "Type", "Size", "Format", "Expression", 
            "ResultType", "DecimalPlaces", "InputMask", "Caption", "DefaultValue", "NewValue", "ValidationRule", "ValidationText", "IsRequired", "IsAllowZeroLength",
            "Index", "UnicodeCompression", "IMEMode", "IMESentenceMode", "TextAlign", "DisplayControl", "RowSourceType", "RowSource", "BoundColumn", "ColumnCount",
            "IsColumnHeads", "ColumnWidths", "ListRows", "ListWidth", "LimitToList", "IsAllowMultipleValues", "IsAllowValueListEdits", "IsShowOnlyRowSourceValues"};
        #endregion

        /// <summary>
        /// 채점 정보(ScenarioItem)에 지정된 인자들의 조합(args[])이 올바르게 구성되었는지 확인한다.
        /// 인자의 정보:
        /// args[0]: 테이블의 이름
        /// args[1]: 필드의 이름
        /// args[2~1+ItemNames.Length]: 수행할 테스트의 플래그(bool의 리터럴 형식): 판단기준이 되는 필드 정의
        /// </summary>
        /// <param name="src">정답 액세스 파일의 ACMFile 개체</param>
        /// <param name="dest">사용자 액세스 파일의 ACMFile 개체</param>
        /// <param name="args">채점을 위해 전달된 인자 값들</param>
        /// <param name="comment">채점 결과에 대한 설명을 담을 string. 성공이면 string.Empty, 실패면 구체적인 메시지</param>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            // The table name, the field name and one slot per ItemNames entry add up to exactly
            // ItemNames.Length + 2, which is the minimum required here.
            if (args.Length < ItemNames.Length + 2)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string tableName = args[0];
            string fieldName = args[1];

            bool[] flags = new bool[ItemNames.Length];

            // This holds the raw validation-rule slot so the comparison loop can read its
            // alternatives later.
            string validationRuleArg = string.Empty;
            for (int i = 0; i < flags.Length; i++)
            {
                if (ItemNames[i] == "유효성 검사 규칙")
                {
                    // The validation-rule slot is not parsed as a bool. Any non-empty text enables
                    // that check, and the text itself becomes the list of accepted alternatives.
                    flags[i] = !string.IsNullOrEmpty(args[2 + i]);
                    validationRuleArg = args[2 + i];
                }
                else
                    flags[i] = Convert.ToBoolean(args[2 + i]);
            }

            // A CheckException becomes a false result with its message; exceptions of other types
            // propagate.
            try
            {
                // The answer and learner tables are checked before either field, so a missing
                // learner table is reported even when the answer field name is wrong.
                ACMTableDef srcTabledef = src.GetTableDef(tableName);
                if (srcTabledef == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_TABLE, tableName));

                ACMTableDef destTabledef = dest.GetTableDef(tableName);
                if (destTabledef == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_TABLE, tableName));

                ACMFieldDef srcFielddef = srcTabledef.GetField(fieldName);
                if (srcFielddef == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FIELD, fieldName));

                ACMFieldDef destFielddef = destTabledef.GetField(fieldName);
                if (destFielddef == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_FIELD, fieldName));

                for (int index = 0; index < flags.Length; index++)
                {
                    if (flags[index]) // 해당 항목을 채점
                    {
                        // The validation rule passes if it equals the answer's rule, or if it
                        // exactly equals one of the comma-separated alternatives. For example, the
                        // slot ">0,>=1" accepts a learner rule of ">=1" even when the answer's
                        // rule is "<>0".
                        if (ItemNames[index] == "유효성 검사 규칙")
                        {
                            bool isTrue = false;
                            if (srcFielddef.ValidationRule == destFielddef.ValidationRule)
                                isTrue = true;
                            else
                            {
                                string[] validationRules = validationRuleArg.Split(new char[] { ',' });
                                foreach (string validationRule in validationRules)
                                    if (destFielddef.ValidationRule == validationRule)
                                    {
                                        isTrue = true;
                                        break;
                                    }
                            }

                            // A failure here always reports the answer file's rule as the expected
                            // value, even when alternatives were allowed.
                            if (!isTrue)
                                throw new CheckException(string.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, "유효성 검사 규칙", destFielddef.ValidationRule, srcFielddef.ValidationRule));
                        }
                        else
                        {
                            // Reflection reads the PropNames property from each ACMFieldDef, and
                            // the value is taken with 'as string' for a case-sensitive comparison.
                            string srcValue = typeof(ACMFieldDef).GetProperty(         // Type
                                PropNames[index]).GetValue(srcFielddef, null) as string;         // 속성 이름
                            string destValue = typeof(ACMFieldDef).GetProperty(
                                PropNames[index]).GetValue(destFielddef, null) as string;

                            // Index 0 is field order, which uses the position message; every other
                            // index uses the general property message with its label.
                            if (index == 0 && srcValue != destValue)
                                throw new CheckException(string.Format(EXCEPTION_MSG_ORDER_INVALID, destValue, srcValue));
                            else if (srcValue != destValue)
                                throw new CheckException(string.Format(EXCEPTION_MSG_PROPERTY_VALUE_INVALID, ItemNames[index], destValue, srcValue));
                        }
                    }
                }

                // This point is reached only when every enabled property matched.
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
