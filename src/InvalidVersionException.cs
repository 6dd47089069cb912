using System;

namespace AccessCM2007
{
  /// <summary>
  /// 제출하는 파일의 형식이 맞지 않을 시 사용합니다. Ms access 2007로 accdb 파일만 사용이 가능합니다.
  /// </summary>
  public class InvalidVersionException : Exception
  {
    /// <summary>
    /// InvalidVersionException의 새 인스턴스를 초기화합니다.
    /// </summary>
    public InvalidVersionException(string msg)
            : base(msg)
    { }
  }
}
