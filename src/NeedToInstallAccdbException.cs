using System;

namespace AccessCM2007
{
  /// <summary>
  /// Access 2007, accdb 확장자 형식으로 저장하지 않아 문제가 발생 시 사용합니다.
  /// </summary>
  public class NeedToInstallAccdbException : Exception
  {
    /// <summary>
    /// 새 인스턴스를 초기화 합니다.
    /// </summary>
    public NeedToInstallAccdbException() { }
  }
}
