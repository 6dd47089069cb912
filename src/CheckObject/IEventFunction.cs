namespace AccessCM2007.CheckObject
{
    /// <summary>
    /// 이벤트를 실행한 뒤의 결과(폼이 열렸는지 등)를 확인하는 검사 기능. EventFunction이 클래스 이름으로 만든다.
    /// </summary>
    internal interface IEventFunction
    {
        /// <param name="app">채점을 위해 연 Access 인스턴스</param>
        /// <param name="message">실패했을 때의 메시지 (성공이면 string.Empty)</param>
        /// <param name="args">검사 기능의 인자</param>
        bool Check(Microsoft.Office.Interop.Access.Application app, out string message, string[] args);
    }
}
