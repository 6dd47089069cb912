namespace Check
{
    /// <summary>
    /// Access가 띄운 메시지 상자입니다. Message는 "Static"의 텍스트입니다.
    /// </summary>
    public interface IMessageBox
    {
        string Message { get; }
        void Close();
    }
}
