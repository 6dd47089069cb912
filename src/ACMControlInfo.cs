/*
 * Takes a read-only snapshot of a control's name, caption, type, tab index and section type,
 * storing a null tab index as -1.
 */
using Microsoft.Office.Interop.Access;
using System;

namespace AccessCM2007
{
  internal class ACMControlInfo
  {
    public string Name { get; private set; }
    public string Caption { get; private set; }
    public string ControlType { get; private set; }
    public int TabIndex { get; private set; }
    public string Section { get; private set; }

    internal ACMControlInfo(ACMControl ctrl)
    {
      Name = ctrl.Name;
      Caption = ctrl.Caption;
      ControlType = ctrl.ControlType;
      Section = ctrl.Section.SectionType;
      TabIndex = (ctrl.TabIndex == null) ? -1 : Convert.ToInt32(ctrl.TabIndex);
    }
  }
}
