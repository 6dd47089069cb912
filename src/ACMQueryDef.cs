using Microsoft.Office.Interop.Access.Dao;

namespace AccessCM2007
{
    /// <summary>
    /// 쿼리 정의 하나 (이름과 SQL)
    /// </summary>
    internal class ACMQueryDef
    {
        public string Name { get; private set; }
        public string SQL { get; private set; }

        public ACMQueryDef(QueryDef qd)
        {
            Name = qd.Name;
            SQL = qd.SQL;
        }
    }
}
