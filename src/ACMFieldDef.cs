using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Access.Dao;

namespace AccessCM2007
{
    /// <summary>
    /// 테이블의 필드 정의 하나. 속성은 액세스 디자인 보기에 보이는 표시 문자열이며, 적재할 때 읽어 둔다.
    /// 필드에 없는 속성은 null.
    /// </summary>
    internal class ACMFieldDef : ACMPropertyObject
    {
        const int dbAutoIncrField = 16;
        const int dbHyperlinkField = 32768;
        const int dbAttachment = 101;

        static readonly Dictionary<int, string> TypeNames = new Dictionary<int, string> {
            { 1, "Yes/No" }, { 2, "숫자" }, { 3, "숫자" }, { 4, "숫자" }, { 5, "통화" }, { 6, "숫자" }, { 7, "숫자" }, { 8, "날짜/시간" },
            { 10, "짧은 텍스트" }, { 11, "OLE 개체" }, { 12, "긴 텍스트" }, { 15, "숫자" }, { 16, "큰 번호" }, { 20, "숫자" }, { dbAttachment, "첨부 파일" } };

        static readonly Dictionary<int, string> NumberSizes = new Dictionary<int, string> {
            { 2, "바이트" }, { 3, "정수" }, { 4, "정수(Long)" }, { 6, "실수(Single)" }, { 7, "실수(Double)" }, { 15, "복제 ID" }, { 20, "10진수" } };

        protected override Dictionary<string, ACMPropertyReader> Readers { get { return ACMProperty.FieldReaders; } }

        public string Name { get; private set; }

        #region 계산하는 속성
        /// <summary>필드 순서 (1부터)</summary>
        public string Order { get; private set; }
        /// <summary>데이터 형식 (짧은 텍스트, 숫자, 일련 번호, 계산 ...)</summary>
        public string Type { get; private set; }
        /// <summary>필드 크기 (텍스트: 글자 수, 숫자/일련 번호: 바이트/정수/정수(Long)...). 크기가 없는 형식과 계산 필드는 null.</summary>
        public string Size { get; private set; }
        /// <summary>계산 필드의 결과 유형. 계산 필드가 아니면 null.</summary>
        public string ResultType { get; private set; }
        /// <summary>일련 번호(정수(Long))의 새 값 (증분 / 임의). 그 밖의 필드는 null.</summary>
        public string NewValue { get; private set; }
        /// <summary>인덱스 (예(중복 가능) / 예(중복 불가능) / 아니요)</summary>
        public string Index { get; private set; }
        #endregion

        #region 필드 속성
        public string SourceTable => P();
        public string SourceField => P();
        public string Format => P();
        public string Expression => P();
        public string DecimalPlaces => P();
        public string InputMask => P();
        public string Caption => P();
        public string DefaultValue => P();
        /// <summary>유효성 검사 규칙 (원래 문자열 그대로)</summary>
        public string ValidationRule => P();
        public string ValidationText => P();
        public string IsRequired => P();
        public string IsAllowZeroLength => P();
        public string UnicodeCompression => P();
        public string IMEMode => P();
        public string IMESentenceMode => P();
        public string TextAlign => P();
        #endregion

        #region 조회 속성
        public string DisplayControl => P();
        public string RowSourceType => P();
        public string RowSource => P();
        public string BoundColumn => P();
        public string ColumnCount => P();
        public string IsColumnHeads => P();
        public string ColumnWidths => P();
        public string ListRows => P();
        public string ListWidth => P();
        public string LimitToList => P();
        public string IsAllowMultipleValues => P();
        public string IsAllowValueListEdits => P();
        public string IsShowOnlyRowSourceValues => P();
        #endregion

        /// <param name="field">DAO 필드</param>
        /// <param name="order">필드 순서 (1부터)</param>
        /// <param name="index">테이블의 인덱스로 정한 인덱스 속성 문자열</param>
        public ACMFieldDef(Field field, int order, string index)
        {
            Snapshot(field);

            Name = field.Name;
            Order = order.ToString();
            Index = index;

            int type = field.Type;
            int attributes = field.Attributes;
            bool isAutoNumber = (type == 4 || type == 15) && (attributes & dbAutoIncrField) != 0;
            bool isCalculated = !string.IsNullOrEmpty(Expression);

            if (isCalculated)
                Type = "계산";
            else if (isAutoNumber)
                Type = "일련 번호";
            else if (type == 12 && (attributes & dbHyperlinkField) != 0)
                Type = "하이퍼링크";
            else
                Type = TypeName(type);

            // 계산 필드에는 필드 크기가 없다.
            if (isCalculated)
                Size = null;
            else if (type == 10)
                Size = field.Size.ToString();
            else if (NumberSizes.ContainsKey(type))
                Size = NumberSizes[type];

            if (isCalculated)
            {
                // ResultType 속성이 있으면 그 형식 코드를, 없으면 필드의 형식을 쓴다.
                object resultType = AccessCM.GetPropertyValue(field, "ResultType");
                int code;
                ResultType = (resultType != null && int.TryParse(resultType.ToString(), out code)) ? TypeName(code)
                    : (resultType != null ? resultType.ToString() : TypeName(type));
            }

            if (isAutoNumber && type == 4)
                NewValue = (DefaultValue != null && DefaultValue.StartsWith("GenUniqueID", StringComparison.OrdinalIgnoreCase)) ? "임의" : "증분";
        }

        static string TypeName(int type)
        {
            string name;
            return TypeNames.TryGetValue(type, out name) ? name : type.ToString();
        }
    }
}
