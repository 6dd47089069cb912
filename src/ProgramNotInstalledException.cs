using System;

namespace AccessCM2007
{
  /// <summary>
  /// Access 2007 프로그램이 설치되어 있지 않는 상태에서 확인을 시도할 때 발생합니다.
  /// </summary>
  public class ProgramNotInstalledException : Exception
  {
    /// <summary>
    /// ProgramNotInstalledException의 새 인스턴스를 초기화합니다.
    /// </summary>
    public ProgramNotInstalledException(string msg)
            : base(msg)
    { }
  }
}
