/*
 * Tests whether the learner's validation rule on a table field accepts or rejects a given value,
 * by actually updating a row in the learner's database. Both files must contain the table and
 * field, and the learner's field must have a non-empty rule. The answer file's rule is used only
 * in the failure message. A key column is chosen, the first record's key and field value are read,
 * and an UPDATE writes the test value into that row. A second UPDATE then writes the old value
 * back. Whether a rejection is wanted depends on args[3], and the outcome is judged from whether
 * the first UPDATE raises one of two COM error codes.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Access.Dao;
using Microsoft.Office.Interop.Access;

namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 지정된 유효성 검사 규칙을 실행할 수 있는지 확인하는 작업을 수행하는 시나리오 객체에 대해 채점하는 클래스
    /// </summary>
    class CanWorkValidationRuleObject : ICheckObject
    {
        #region 예외 메시지 정의
        private const string EXCEPTION_MSG_NO_SOURCE_TABLE = "{0} 테이블 정의가 정답 파일에 없습니다. 테이블 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_TABLE = "'{0}' 테이블 정의가 없습니다.";
        private const string EXCEPTION_MSG_NO_SOURCE_FIELD = "{0} 필드가 정답 파일에 없습니다. 필드 이름을 제대로 입력했는지 확인해보기 바랍니다.";
        private const string EXCEPTION_MSG_NO_FIELD = "'{0}' 필드가 테이블에 없습니다.";
        /// <summary>
        /// The placeholders are the learner's rule first, then the answer's rule.
        /// </summary>
        private const string EXCEPTION_MSG_INVALID = "유효성 검사 규칙이 잘못됐습니다.\r\n사용자: {0}\r\n정답: {1}";
        #endregion

        /// <summary>
        /// 채점 정보(ScenarioItem)에 지정된 인자들의 조합(args[])이 올바르게 구성되었는지 확인한다.
        /// 인자의 정보:
        /// args[0]: 테이블의 이름
        /// args[1]: 수행할 테스트 필드의 이름
        /// args[2]: 시나리오 액션에 의해 필드에 입력할 값
        /// args[3]: 테스트 성공 여부를 설정
        /// (args[3]이 "성공"이면 유효성 검사 규칙에 의해 값이 입력되지 않기를 기대하고, 그 밖의 값이면 값이 입력되기를 기대한다.)
        /// </summary>
        /// <param name="src">정답 액세스 파일의 ACMFile 개체</param>
        /// <param name="dest">사용자 액세스 파일의 ACMFile 개체</param>
        /// <param name="args">채점을 위해 전달된 인자 값들</param>
        /// <param name="comment">채점 결과에 대한 설명을 담을 string. 성공이면 string.Empty, 실패면 구체적인 메시지</param>
        public bool Check(ACMFile src, ACMFile dest, string[] args, out string comment)
        {
            if (args.Length < 4)
                throw new InvalidCheckDataException("인자 개수가 부족합니다.");

            string tableName = args[0];
            string fieldName = args[1];
            string testValue = args[2];
            // Only the exact text "성공" means the value is expected to be rejected. Any other text,
            // including an empty string, expects the update to go through.
            bool isSuccess = args[3] == "성공";

            try
            {
                ACMTableDef srcTabledef = src.GetTableDef(tableName);
                if (srcTabledef == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_TABLE, tableName));

                ACMFieldDef srcFielddef = srcTabledef.GetField(fieldName);
                if (srcFielddef == null)
                    throw new InvalidCheckDataException(string.Format(EXCEPTION_MSG_NO_SOURCE_FIELD, fieldName));

                ACMTableDef destTabledef = dest.GetTableDef(tableName);
                if (destTabledef == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_TABLE, tableName));

                ACMFieldDef destFielddef = destTabledef.GetField(fieldName);
                if (destFielddef == null)
                    throw new CheckException(string.Format(EXCEPTION_MSG_NO_FIELD, fieldName));
                // Without a learner rule there is nothing to exercise, so grading stops before any
                // query runs.
                if (string.IsNullOrEmpty(destFielddef.ValidationRule))
                    throw new CheckException("유효성 검사 규칙을 작성하지 않았습니다.");

                Database dest_db = dest.Application.CurrentDb();

                // The first primary key column is used when PrimaryKeys is non-null; otherwise the
                // table's first field serves as the row locator.
                string primaryName = string.Empty;
                if (destTabledef.PrimaryKeys != null)
                    primaryName = destTabledef.PrimaryKeys[0];
                else
                    primaryName = destTabledef.FieldNames.ToArray()[0];
                string sql = string.Format("SELECT [{0}], [{1}] FROM [{2}];", primaryName, fieldName, tableName);
                // The recordset is forward-only, and only its current (first) row is read below.
                Recordset rst = dest_db.OpenRecordset(sql, RecordsetTypeEnum.dbOpenForwardOnly, RecordsetOptionEnum.dbFailOnError);

                // An empty table skips the test entirely and ends in a pass at the bottom of the
                // method.
                if (rst.RecordCount > 0)
                {
                    string key = AccessCM.GetPropertyString(rst.Fields[primaryName], "Value");
                    // A DBNull field value is kept as null, so the restore step can write NULL
                    // instead of an empty string.
                    string val = Convert.IsDBNull(rst.Fields[fieldName].Value) ? null : AccessCM.GetPropertyString(rst.Fields[fieldName], "Value");
                    rst.Close();
                    // The key column's definition decides below whether the key literal in the
                    // WHERE clause is quoted.
                    ACMFieldDef fieldDef = destTabledef.GetField(primaryName);

                    // Placeholders {0} to {4} are the table, the field, the new value, the key
                    // column and the key value. For example, a text field keyed by a 숫자 column
                    // yields UPDATE [{0}] SET [{1}]='{2}' WHERE [{3}]={4};
                    string updateFormat = "UPDATE [{0}] SET [{1}]=" + GetValueArgument(2, destFielddef) + " WHERE [{3}]=" + GetValueArgument(4, fieldDef) + ";";
                    // Both the test value and the key go through EscapeValue, so embedded single
                    // quotes are doubled before they are inserted into the SQL.
                    string testQuery = string.Format(updateFormat, tableName, fieldName, EscapeValue(testValue), primaryName, EscapeValue(key));
                    // An empty (Null) value is written back as NULL.
                    string restoreQuery = string.Format(val == null ? updateFormat.Replace(GetValueArgument(2, destFielddef), "NULL") : updateFormat, tableName, fieldName, EscapeValue(val), primaryName, EscapeValue(key));
                    try
                    {
                        // dbFailOnError makes DAO raise a COMException when the update breaks the
                        // rule, which is what the catch below inspects.
                        dest_db.Execute(testQuery, RecordsetOptionEnum.dbFailOnError);
                        // The restore runs only after the test update succeeded, putting the
                        // original value back into the same row.
                        dest_db.Execute(restoreQuery);

                        // The update was accepted, so a test that expected rejection fails here.
                        if (isSuccess)
                            throw new CheckException(string.Format(EXCEPTION_MSG_INVALID, destFielddef.ValidationRule, srcFielddef.ValidationRule));
                    }
                    catch (System.Runtime.InteropServices.COMException err)
                    {
                        // Only these two COM error codes count as a rule rejection. Any other
                        // COMException becomes a CheckException with its own message.
                        if (err.ErrorCode == unchecked((int)(0x800A0CF4)) || err.ErrorCode == unchecked((int)(0x800A0CF5)))
                        {
                            // The rejection was expected only when isSuccess is true; otherwise
                            // the rule blocked a value that should have been allowed.
                            if (!isSuccess)
                                throw new CheckException(string.Format(EXCEPTION_MSG_INVALID, destFielddef.ValidationRule, srcFielddef.ValidationRule));

                            comment = string.Empty;
                            return true;
                        }
                        throw new CheckException(err.Message);
                    }
                }
                else
                    rst.Close();
                // This point is reached with no records, or when a value that was meant to be
                // accepted was written and restored.
                comment = string.Empty;
                return true;
            }
            catch (CheckException e)
            {
                comment = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns a composite-format placeholder for argument argnum. Field types 일련 번호, 숫자 and 통화
        /// get it bare, for example {2}, and every other type gets it wrapped in single quotes, for
        /// example '{2}'.
        /// </summary>
        private string GetValueArgument(int argnum, ACMFieldDef field)
        {
            switch (field.Type)
            {
                case "일련 번호":
                case "숫자":
                case "통화":
                    // "{숫자}"
                    return "{" + argnum + "}";
                default:
                    // "'{숫자}'"
                    return "'{" + argnum + "}'";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null value stays null.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
