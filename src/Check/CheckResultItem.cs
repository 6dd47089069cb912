using System.Collections.Generic;
using System.Linq;

namespace Check
{
    /// <summary>
    /// 채점 결과 트리의 항목입니다.
    /// 하위 항목이 있으면 점수는 하위 항목 점수의 합이고, 자신과 모든 하위 항목이 맞아야 맞은 것입니다.
    /// </summary>
    public class CheckResultItem
    {
        private readonly List<CheckResultItem> m_lstChildren = new List<CheckResultItem>();
        private int m_nScore;
        private bool m_isCorrect = true;

        public string Name { get; private set; }
        public string Description { get; set; }
        public bool IsWarning { get; set; }
        public bool IsError { get; set; }

        /// <summary>
        /// 점수입니다. 하위 항목이 있으면 하위 항목 점수의 합입니다.
        /// </summary>
        public int Score
        {
            get { return HasChild ? m_lstChildren.Sum(c => c.Score) : m_nScore; }
            set { m_nScore = value; }
        }

        /// <summary>
        /// 맞았는지 여부입니다. 설정하기 전에는 true이고, 하위 항목이 있으면 모두 맞아야 true입니다.
        /// </summary>
        public bool IsCorrect
        {
            get { return m_isCorrect && m_lstChildren.All(c => c.IsCorrect); }
            set { m_isCorrect = value; }
        }

        public bool HasChild { get { return m_lstChildren.Count > 0; } }
        public IEnumerable<CheckResultItem> Children { get { return m_lstChildren; } }

        public CheckResultItem(string name, string description, int score)
        {
            Name = name;
            Description = description;
            m_nScore = score;
        }

        public CheckResultItem(CheckItem item)
            : this(item.Name, item.Description, item.Score)
        {
        }

        /// <summary>
        /// 조건 채점 결과입니다. 틀리면 점수는 0입니다.
        /// </summary>
        public CheckResultItem(CheckItem item, bool isCorrect, string description)
            : this(item.Name, description, isCorrect ? item.Score : 0)
        {
            m_isCorrect = isCorrect;
        }

        public void AddItem(CheckResultItem item)
        {
            m_lstChildren.Add(item);
        }
    }
}
