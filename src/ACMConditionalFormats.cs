/*
 * Holds an ordered list of conditional-format rules and compares two such lists. The list is built
 * either by decoding a byte array or by wrapping each FormatCondition of an Access Interop
 * collection. The byte constructor reads a header of three 32-bit integers, the third being the
 * rule count. Each ACMConditionalFormat then reads its own record from the shared reader. IsEqual
 * treats this instance as the expected answer and the argument as the value being checked. It
 * stops at the first differing count or rule and returns that message.
 */
using Microsoft.Office.Interop.Access;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WeldeniaCustom;

namespace AccessCM2007
{
  internal class ACMConditionalFormats
  {
    protected List<ACMConditionalFormat> ConditionList = new List<ACMConditionalFormat>();
    public ACMConditionalFormat this[int index]
    {
      get
      {
        return ConditionList[index];
      }
    }
    public int Count
    {
      get
      {
        return ConditionList.Count;
      }
    }
    public IEnumerable<ACMConditionalFormat> ConditionFormats
    {
      get
      {
        return ConditionList;
      }
    }
    public ACMConditionalFormats(byte[] data)
    {
      if (data == null)
        throw new ArgumentNullException();
      int segment;
      int unknown;
      int counts;
      MemoryStream ms = new MemoryStream(data);
      BinaryReader br = new BinaryReader(ms, Encoding.Unicode);
      segment = br.ReadInt32();
      unknown = br.ReadInt32();
      counts = br.ReadInt32();
      for (int i = 0; i < counts; i++)
      {
        ACMConditionalFormat cond = new ACMConditionalFormat(br);
        ConditionList.Add(cond);
      }
      br.Close();
    }
    public ACMConditionalFormats(FormatConditions _conditions)
    {
      foreach (FormatCondition _cond in _conditions)
      {
        ACMConditionalFormat item = new ACMConditionalFormat(_cond);
        ConditionList.Add(item);
      }
    }

    public bool IsEqual(ACMConditionalFormats target, out string message)
    {
      try
      {
        if (Count != target.Count)//조건부 서식 개수
          throw new Exception(string.Format("조건부 서식의 개수('{0}')가 정답('{1}')과 다릅니다.", target.Count, Count));

        // Rules are matched by position, so the same rules in another order count as different.
        for (int i = 0; i < Count; i++)
          if (!ConditionList[i].IsEqual(target.ConditionList[i], out message))
            throw new Exception(message);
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
