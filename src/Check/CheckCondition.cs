namespace Check
{
    /// <summary>
    /// 채점 항목의 조건 하나입니다. (&lt;Condition Type="..." Argument="..."/&gt;)
    /// </summary>
    public class CheckCondition
    {
        /// <summary>조건의 종류입니다. (예: IsEqualField)</summary>
        public string Type { get; private set; }

        /// <summary>조건의 인자입니다. ';'로 나누어 쓰입니다.</summary>
        public string Argument { get; private set; }

        internal CheckCondition(string type, string argument)
        {
            Type = type ?? string.Empty;
            Argument = argument ?? string.Empty;
        }
    }
}
