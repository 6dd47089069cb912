using System;

namespace AccessCM2007
{
  /// <summary>
  /// 유효하지 않은 속성 이름, 메서드의 인자 값이 유효하지 않을 시 사용합니다.
  /// </summary>
  public class InvalidCheckDataException : Exception
  {
    /// <summary>
    /// 유효하지 않은 속성 이름, 메서드의 인자 값이 유효하지 않을 시 사용합니다.
    /// </summary>
    public InvalidCheckDataException(string msg)
            : base(msg)
    {
    }
  }
}
