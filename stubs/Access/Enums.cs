// Stand-in for the Access enumerations (Microsoft.Office.Interop.Access.Ac*) that the code names.
namespace Microsoft.Office.Interop.Access
{
    public enum AcFormView { acNormal = 0, acDesign = 1, acPreview = 2, acFormDS = 3, acFormPivotTable = 4, acFormPivotChart = 5, acFormLayout = 6 }
    public enum AcView { acViewNormal = 0, acViewDesign = 1, acViewPreview = 2, acViewPivotTable = 3, acViewPivotChart = 4, acViewReport = 5, acViewLayout = 6 }
    public enum AcObjectType { acDefault = -1, acForm = 2, acReport = 3, acMacro = 4 }
    public enum AcCloseSave { acSavePrompt = 0, acSaveYes = 1, acSaveNo = 2 }
    public enum AcQuitOption { acQuitSaveAll = 1 }
    public enum AcFormOpenDataMode { acFormPropertySettings = -1 }
    public enum AcWindowMode { acWindowNormal = 0 }
    // 조건부 서식의 두 열거형: 코드는 값을 (int)로만 읽는다.
    public enum AcFormatConditionType { }
    public enum AcFormatConditionOperator { }
}
