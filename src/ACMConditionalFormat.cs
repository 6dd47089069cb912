using Microsoft.Office.Interop.Access;
using WeldeniaCustom;
using System;
using System.IO;

namespace AccessCM2007
{
  /// <summary>
  /// One conditional format rule of a control, with every property kept as a display string so the
  /// answer key and a submission compare by plain string equality.
  /// </summary>
  internal class ACMConditionalFormat
  {
    public string Type { get; private set; }

    public string Subtype { get; private set; }

    public string IsEnable { get; private set; }

    public string IsBold { get; private set; }

    public string IsItalic { get; private set; }

    public string IsUnderline { get; private set; }

    public string FontColor { get; private set; }

    public string BackgroundColor { get; private set; }

    public string Expression1 { get; private set; }

    public string Expression2 { get; private set; }

    private int ConditionType { get; set; }

    public ACMConditionalFormat(FormatCondition _con)
    {
      int con_type = (int)_con.Type;
      Type = AccessCM.GetValueFromList(con_type, new string[] { "필드 값이", "식으로", "필드에 포커스" });
      int oper = (int)_con.Operator;
      //필드 값이
      if (con_type == 0)
        Subtype = AccessCM.GetValueFromList(oper, new string[] { "다음 값의 사이에 있음", "다음 값의 사이에 있지 않음", "다음 값과 같음",
            "같지 않음", "다음 값보다 큼", "다음 값보다 작음", "다음 값보다 크거나 같음", "다음 값보다 작거나 같음" });
      else
        Subtype = string.Empty;
      IsEnable = AccessCM.GetValueBoolString(_con.Enabled);
      IsBold = AccessCM.GetValueBoolString(_con.FontBold);
      IsItalic = AccessCM.GetValueBoolString(_con.FontItalic);
      IsUnderline = AccessCM.GetValueBoolString(_con.FontUnderline);
      FontColor = AccessCM.GetColorString(_con.ForeColor);
      BackgroundColor = AccessCM.GetColorString(_con.BackColor);
      // Combines rule type and operator into one key, e.g. type 0 with operator 4 gives 4, and
      // type 1 with operator 0 gives 10. Keys 2–7 share case 10's body, so they read only
      // Expression1. Any other key leaves both expressions null.
      ConditionType = con_type * 10 + oper;
      switch (ConditionType)
      {
        #region 필드 값이
        case 0://필드 값이 다음 값의 사이에 있음
        case 1://필드 값이 다음 값의 사이에 있지 않음
          Expression1 = _con.Expression1;
          Expression2 = _con.Expression2;
          break;
        case 2://필드 값이 다음 값과 같음
        case 3://필드 값이 같지 않음
        case 4://필드 값이 다음 값보다 큼
        case 5://필드 값이 다음 값보다 작음
        case 6://필드 값이 다음 값보다 크거나 같음
        case 7://필드 값이 다음 값보다 작거나 같음
        #endregion
        case 10://Expression
          Expression1 = _con.Expression1;
          break;
      }
    }
    /// <summary>
    /// Reads one fixed-size record. The expression text is found by an absolute seek from the start
    /// of the stream.
    /// </summary>
    public ACMConditionalFormat(BinaryReader br)
    {//96
      int con_type = br.ReadInt32();
      Type = AccessCM.GetValueFromList(con_type, new string[] { "필드 값이", "식으로", "필드에 포커스" });
      int oper = br.ReadInt32();
      //필드 값이
      if (con_type == 0)
        Subtype = AccessCM.GetValueFromList(oper, new string[] { "다음 값의 사이에 있음", "다음 값의 사이에 있지 않음", "다음 값과 같음",
            "같지 않음", "다음 값보다 큼", "다음 값보다 작음", "다음 값보다 크거나 같음", "다음 값보다 작거나 같음" });
      else
        Subtype = string.Empty;
      // The length field is doubled to a byte count. For example, a field of 5 makes the text
      // start at offset 96 + 10 = 106.
      int Exp1_Len = br.ReadInt32() * 2;
      int Exp2_Len = br.ReadInt32();
      IsEnable = AccessCM.GetValueBoolString(br.ReadBoolean());
      IsBold = AccessCM.GetValueBoolString(br.ReadBoolean());
      IsItalic = AccessCM.GetValueBoolString(br.ReadBoolean());
      IsUnderline = AccessCM.GetValueBoolString(br.ReadBoolean());
      FontColor = AccessCM.GetColorString(br.ReadInt32());
      BackgroundColor = AccessCM.GetColorString(br.ReadInt32());

      // Reading the fields above advanced the stream by 28 bytes. That position is restored at the
      // end so the next record is read from there.
      long now = br.BaseStream.Position;

      br.BaseStream.Seek(96 + Exp1_Len, SeekOrigin.Begin);
      ConditionType = con_type * 10 + oper;
      switch (ConditionType)
      {
        #region 필드 값이
        case 0:
        case 1:
          Expression1 = br.ReadUnicodeString();
          Expression2 = br.ReadUnicodeString();
          break;
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        #endregion
        case 10:
          Expression1 = br.ReadUnicodeString();
          break;
      }
      br.BaseStream.Seek(now, SeekOrigin.Begin);
    }

    /// <summary>
    /// This instance is the answer key and target is the submission. Checks run in a fixed order,
    /// and only the first mismatch is reported, with the submission's value first and the answer
    /// second.
    /// </summary>
    public bool IsEqual(ACMConditionalFormat target, out string message)
    {
      try
      {
        if (Type != target.Type)
          throw new Exception(string.Format("조건의 비교 방법('{0}')이 정답('{1}')과 다릅니다.", target.Type, Type));//조건의 비교 방법
        if (Subtype != target.Subtype)
          throw new Exception(string.Format("조건의 필드 값의 비교 방법('{0}')이 정답('{1}')과 다릅니다.", target.Subtype, Subtype));//조건의 필드 값 비교 방법
        if (IsBold != target.IsBold)
          throw new Exception(string.Format("조건부 서식의 굵게 속성('{0}')이 정답('{1}')과 다릅니다.", target.IsBold, IsBold));//조건부 서식의 굵게 여부
        if (IsItalic != target.IsItalic)
          throw new Exception(string.Format("조건부 서식의 기울임꼴 속성('{0}')이 정답('{1}')과 다릅니다.", target.IsItalic, IsItalic));//조건부 서식의 기울임꼴 여부
        if (IsUnderline != target.IsUnderline)
          throw new Exception(string.Format("조건부 서식의 밑줄 속성('{0}')이 정답('{1}')과 다릅니다.", target.IsUnderline, IsUnderline));//조건부 서식의 밑줄 여부
        if (FontColor != target.FontColor)
          throw new Exception(string.Format("조건부 서식의 글꼴 색상('{0}')이 정답('{1}')과 다릅니다.", target.FontColor, FontColor));//조건부 서식의 글자색
        if (BackgroundColor != target.BackgroundColor)
          throw new Exception(string.Format("조건부 서식의 배경 색상('{0}')이 정답('{1}')과 다릅니다.", target.BackgroundColor, BackgroundColor));//조건부 서식의 배경색
        if (IsEnable != target.IsEnable)
          throw new Exception(string.Format("조건부 서식의 사용 가능 속성('{0}')이 정답('{1}')과 다릅니다.", target.IsEnable, IsEnable));//조건부 서식의 사용 가능 여부
        // Expressions are compared only for keys 0–7 and 10. Focus rules pass on the shared
        // properties alone.
        switch (ConditionType)
        {
          case 0://필드 값이 다음 값의 사이에 있음
          case 1://필드 값이 다음 값의 사이에 있지 않음
            if (Expression1 != target.Expression1 || Expression2 != target.Expression2)
              throw new Exception(string.Format("조건의 비교값('{0} ~ {1} 사이')이 정답('{2} ~ {3} 사이')와 다릅니다.", target.Expression1, target.Expression2, Expression1, Expression2));
            break;
          case 2://필드 값이 다음 값과 같음
          case 3://필드 값이 같지 않음
          case 4://필드 값이 다음 값보다 큼
          case 5://필드 값이 다음 값보다 작음
          case 6://필드 값이 다음 값보다 크거나 같음
          case 7://필드 값이 다음 값보다 작거나 같음
            if (Expression1 != target.Expression1)
              throw new Exception(string.Format("조건의 비교값('{0}')이 정답('{1}')과 다릅니다.", target.Expression1, Expression1));
            break;
          case 10:
            if (Expression1 != target.Expression1)//조건의 식
              throw new Exception(string.Format("조건의 식('{0}')이 정답('{1}')과 다릅니다.", target.Expression1, Expression1));
            break;
        }
      }
      catch (Exception e)
      {
        message = e.Message;
        return false;
      }
      message = string.Empty;
      return true;
    }
  }
}
