/*
 * Builds one grading item from an Item element and recursively from its nested Item elements, each
 * one level deeper. Condition elements are collected in document order, and elements with any
 * other name are skipped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Check
{
    /// <summary>
    /// 채점 항목입니다. 조건과 하위 항목을 가질 수 있습니다.
    /// </summary>
    public class CheckItem
    {
        private readonly List<CheckItem> m_lstChildren = new List<CheckItem>();
        private readonly List<CheckCondition> m_lstConditions = new List<CheckCondition>();

        public string Name { get; private set; }
        public int Score { get; private set; }
        public string Description { get; private set; }

        /// <summary>깊이입니다. 최상위 항목이 0이고 한 단계 내려갈 때마다 1씩 늘어납니다.</summary>
        public int Depth { get; private set; }

        public IEnumerable<CheckItem> Children { get { return m_lstChildren; } }
        public bool HasChildItem { get { return m_lstChildren.Count > 0; } }

        public IEnumerable<CheckCondition> Conditions { get { return m_lstConditions; } }
        public int ConditionCount { get { return m_lstConditions.Count; } }
        public bool HasCondition { get { return m_lstConditions.Count > 0; } }

        internal CheckItem(XElement element, int depth)
        {
            Name = (string)element.Attribute("Name") ?? string.Empty;
            Description = (string)element.Attribute("Description") ?? string.Empty;
            Depth = depth;

            string score = (string)element.Attribute("Score");
            int value = 0;
            // A missing or empty Score leaves 0. Otherwise surrounding spaces are trimmed and the
            // rest must be an invariant-culture integer, so " 5 " gives 5, while "5.0" throws with
            // the item name and the raw text.
            if (!string.IsNullOrEmpty(score) && !int.TryParse(score.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new System.IO.InvalidDataException(string.Format("'{0}' 항목의 점수('{1}')가 숫자가 아닙니다.", Name, score));
            Score = value;

            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "Condition")
                    m_lstConditions.Add(new CheckCondition((string)child.Attribute("Type"), (string)child.Attribute("Argument")));
                else if (child.Name.LocalName == "Item")
                    m_lstChildren.Add(new CheckItem(child, depth + 1));
            }
        }

        /// <summary>이 항목과 모든 하위 항목의 개수입니다.</summary>
        internal int TotalCount
        {
            // Recomputed recursively on every read and never cached; a leaf gives 1.
            get { return 1 + m_lstChildren.Sum(c => c.TotalCount); }
        }
    }
}
