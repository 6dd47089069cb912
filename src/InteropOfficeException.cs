using System;
using Microsoft.Office.Interop;

namespace AccessCM2007
{
  /// <summary>
  /// Microsoft.Office.Interop를 이용하여 open, close 등에 실패했을 시 사용합니다.
  /// </summary>
  public class InteropOfficeException : Exception
  {
    /// <summary>
    /// InteropOfficeException의 새 인스턴스를 초기화합니다.
    /// </summary>
    public InteropOfficeException(string msg)
            : base(msg)
    { }
  }
}
