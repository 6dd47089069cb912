namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 채점 조건 하나(조건 형식 이름 + "Object" 클래스)를 채점하는 인터페이스
    /// </summary>
    internal interface ICheckObject
    {
        /// <param name="src">정답 액세스 파일의 ACMFile 개체</param>
        /// <param name="dest">사용자 액세스 파일의 ACMFile 개체</param>
        /// <param name="args">채점을 위해 전달된 인자 값들</param>
        /// <param name="comment">채점 결과에 대한 설명. 성공이면 string.Empty, 실패면 구체적인 메시지</param>
        /// <returns>채점 결과</returns>
        bool Check(ACMFile src, ACMFile dest, string[] args, out string comment);
    }
}
