using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Access.Dao;

namespace AccessCM2007
{
    /// <summary>
    /// 테이블 정의 하나. 필드 정의와 기본 키를 적재할 때 읽어 둔다.
    /// </summary>
    internal class ACMTableDef
    {
        protected List<ACMFieldDef> FieldList = new List<ACMFieldDef>();
        protected Dictionary<string, ACMFieldDef> FieldMap = new Dictionary<string, ACMFieldDef>();

        public string Name { get; private set; }

        /// <summary>필드 이름들 (필드 순서대로)</summary>
        public IEnumerable<string> FieldNames { get { return FieldList.Select(f => f.Name); } }

        /// <summary>기본 키 인덱스의 필드 이름들. 기본 키가 없으면 null.</summary>
        public string[] PrimaryKeys { get; private set; }

        /// <param name="db">테이블이 속한 데이터베이스 (지금은 쓰지 않음)</param>
        public ACMTableDef(TableDef td, Database db)
        {
            Name = td.Name;

            List<Index> indexes = new List<Index>();
            try
            {
                foreach (Index idx in td.Indexes)
                    indexes.Add(idx);
            }
            catch (Exception)
            {
                // 연결 테이블 등 인덱스를 읽을 수 없는 테이블은 인덱스 없이 읽는다.
            }

            Index primary = indexes.FirstOrDefault(i => i.Primary);
            if (primary != null)
                PrimaryKeys = IndexFieldNames(primary);

            int order = 0;
            foreach (Field field in td.Fields)
            {
                ACMFieldDef def = new ACMFieldDef(field, ++order, IndexString(field.Name, indexes));
                FieldList.Add(def);
                FieldMap[def.Name] = def;
            }
        }

        public ACMFieldDef GetField(string name)
        {
            ACMFieldDef def;
            return (name != null && FieldMap.TryGetValue(name, out def)) ? def : null;
        }

        static string[] IndexFieldNames(Index idx)
        {
            List<string> names = new List<string>();
            foreach (Field f in idx.Fields)
                names.Add(f.Name);
            return names.ToArray();
        }

        /// <summary>
        /// 필드의 인덱스 속성: 그 필드 하나로 된 인덱스가 고유(또는 기본 키)이면 "예(중복 불가능)",
        /// 고유하지 않으면 "예(중복 가능)", 없으면 "아니요".
        /// </summary>
        static string IndexString(string fieldName, List<Index> indexes)
        {
            string result = "아니요";
            foreach (Index idx in indexes)
            {
                string[] names = IndexFieldNames(idx);
                if (names.Length != 1 || names[0] != fieldName)
                    continue;
                if (idx.Unique || idx.Primary)
                    return "예(중복 불가능)";
                result = "예(중복 가능)";
            }
            return result;
        }
    }
}
