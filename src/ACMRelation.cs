using Microsoft.Office.Interop.Access.Dao;

namespace AccessCM2007
{
    /// <summary>
    /// 테이블 간의 관계 하나. Table은 기본 테이블, ForeignTable은 참조하는 테이블이며
    /// Field/ForeignField는 관계의 첫 번째 필드 쌍이다.
    /// </summary>
    internal class ACMRelation
    {
        const int dbRelationDontEnforce = 2;
        const int dbRelationUpdateCascade = 256;
        const int dbRelationDeleteCascade = 4096;

        public string Name { get; private set; }
        public string Table { get; private set; }
        public string ForeignTable { get; private set; }
        public string Field { get; private set; }
        public string ForeignField { get; private set; }

        /// <summary>항상 참조 무결성 유지</summary>
        public bool IsEnforce { get; private set; }
        /// <summary>관련 필드 모두 업데이트</summary>
        public bool IsAllUpdate { get; private set; }
        /// <summary>관련 레코드 모두 삭제</summary>
        public bool IsAllDelete { get; private set; }

        public ACMRelation(Relation r)
        {
            Name = r.Name;
            Table = r.Table;
            ForeignTable = r.ForeignTable;

            foreach (Microsoft.Office.Interop.Access.Dao.Field f in r.Fields)
            {
                Field = f.Name;
                ForeignField = f.ForeignName;
                break;
            }

            int attributes = r.Attributes;
            IsEnforce = (attributes & dbRelationDontEnforce) == 0;
            IsAllUpdate = (attributes & dbRelationUpdateCascade) != 0;
            IsAllDelete = (attributes & dbRelationDeleteCascade) != 0;
        }
    }
}
