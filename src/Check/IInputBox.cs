namespace Check
{
    /// <summary>
    /// Access가 띄운 입력 상자입니다. Message는 "Static", Value는 "Edit"의 텍스트이고,
    /// OK/Cancel은 "확인"/"취소" 단추를 누릅니다.
    /// </summary>
    public interface IInputBox
    {
        string Caption { get; }
        string Message { get; }
        string Value { get; set; }
        void OK();
        void Cancel();
        void Close();
    }
}
