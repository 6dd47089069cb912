using System;

namespace AccessCM2007
{
  /// <summary>
  /// 검사 도중 오류 발생 시 사용합니다.
  /// </summary>
  public class InCheckingException : Exception
  {
    /// <summary>
    /// InCheckingException의 새 인스턴스를 초기화합니다.
    /// </summary>
    /// <param name="inner">기본 원인이 된 예외입니다.</param>
    public InCheckingException(Exception inner)
            : base(string.Empty, inner)
    { }
  }
}
