// Stand-in for the Access enumerations (Microsoft.Office.Interop.Access.Ac*) that the code names.
namespace Microsoft.Office.Interop.Access
{
    public enum AcFormView { acNormal = 0, acDesign = 1, acPreview = 2, acFormDS = 3, acFormPivotTable = 4, acFormPivotChart = 5, acFormLayout = 6 }
    public enum AcView { acViewNormal = 0, acViewDesign = 1, acViewPreview = 2, acViewPivotTable = 3, acViewPivotChart = 4, acViewReport = 5, acViewLayout = 6 }
    public enum AcObjectType { acDefault = -1, acTable = 0, acQuery = 1, acForm = 2, acReport = 3, acMacro = 4, acModule = 5 }
    public enum AcCloseSave { acSavePrompt = 0, acSaveYes = 1, acSaveNo = 2 }
    public enum AcQuitOption { acQuitPrompt = 0, acQuitSaveAll = 1, acQuitSaveNone = 2 }
    public enum AcFormOpenDataMode { acFormPropertySettings = -1, acFormAdd = 0, acFormEdit = 1, acFormReadOnly = 2 }
    public enum AcWindowMode { acWindowNormal = 0, acHidden = 1, acIcon = 2, acDialog = 3 }
    public enum AcFormatConditionType { acFieldValue = 0, acExpression = 1, acFieldHasFocus = 2 }
    public enum AcFormatConditionOperator { acBetween = 0, acNotBetween = 1, acEqual = 2, acNotEqual = 3, acGreaterThan = 4, acLessThan = 5, acGreaterThanOrEqual = 6, acLessThanOrEqual = 7 }
}
