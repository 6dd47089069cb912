/*
 * Tracks progress as a tree whose nodes all share the root's lock object, with only the root
 * holding a callback. Begin or Done on any node calls Report, which climbs to the root, computes
 * the root's Fraction under the lock and passes it to the callback with the reporting node's own
 * depth. A node's Fraction is 1 once it is Done. Otherwise it is the sum over its children of
 * weight times child fraction, so progress flows up from the leaves, weighted by MaximumPercent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Check
{
    /// <summary>
    /// 진행 상황 트리의 항목입니다. 루트만 콜백을 가지며, 하위 항목의 Begin/Done은 루트의 콜백에
    /// 전체 진행률(0~1)과 메시지로 전해집니다.
    /// </summary>
    public class ProgressItem
    {
        /// <summary>
        /// 진행 상황 콜백입니다. percent는 전체 진행률(0~1), depth는 알린 항목의 깊이(루트 0)입니다.
        /// </summary>
        public delegate void CallbackHandler(ProgressItem item, double percent, string message, int depth);

        private readonly ProgressItem m_parent;
        private readonly CallbackHandler m_handler;
        private readonly List<ProgressItem> m_lstChildren = new List<ProgressItem>();
        private readonly object m_lock;
        private double? m_maximumPercent;
        private bool m_isDone;
        private readonly int m_depth;

        public string Name { get; private set; }

        /// <summary>
        /// 부모 안에서 이 항목이 차지하는 비율(0~1)입니다.
        /// 정하지 않은 항목들은 정한 항목들이 남긴 몫을 똑같이 나눕니다.
        /// </summary>
        public double MaximumPercent
        {
            get
            {
                lock (m_lock)
                {
                    if (m_maximumPercent.HasValue)
                        return m_maximumPercent.Value;
                    if (m_parent == null)
                        return 1.0;

                    List<ProgressItem> siblings = m_parent.m_lstChildren;
                    // Example: if one of three siblings is set to 0.5, the rest is 0.5 and the
                    // other two get 0.25 each. If the explicit shares reach 1 or more, the unset
                    // siblings get 0.
                    double rest = 1.0 - siblings.Where(s => s.m_maximumPercent.HasValue).Sum(s => s.m_maximumPercent.Value);
                    int count = siblings.Count(s => !s.m_maximumPercent.HasValue);
                    return (rest > 0 && count > 0) ? rest / count : 0;
                }
            }
            set
            {
                lock (m_lock)
                    m_maximumPercent = value;
            }
        }

        /// <summary>루트 항목을 만듭니다.</summary>
        public ProgressItem(string name, CallbackHandler handler)
        {
            Name = name;
            m_handler = handler;
            m_lock = new object();
        }

        /// <summary>하위 항목을 만듭니다. parent가 null이면 아무 곳에도 알리지 않습니다.</summary>
        public ProgressItem(string name, ProgressItem parent)
        {
            Name = name;
            m_parent = parent;
            // Without a parent, the node is its own root with no callback, so Report finds no
            // handler and nothing is reported.
            if (parent == null)
            {
                m_lock = new object();
                return;
            }

            // One shared lock keeps the child lists, flags and weights of the whole tree
            // consistent while Fraction walks it.
            m_lock = parent.m_lock;
            m_depth = parent.m_depth + 1;
            lock (m_lock)
                parent.m_lstChildren.Add(this);
        }

        /// <summary>시작을 알립니다. 돌려준 개체를 Dispose하면 Done(null)과 같습니다.</summary>
        public IDisposable Begin(string message)
        {
            Report(message);
            return new Scope(this);
        }

        /// <summary>끝났음을 알립니다.</summary>
        public void Done(string message)
        {
            lock (m_lock)
                m_isDone = true;
            Report(message);
        }

        private double Fraction
        {
            get
            {
                // No lock is taken here; this relies on Report holding it. A node with no children
                // that is not yet Done counts as 0, so a leaf jumps from 0 to 1 on Done.
                if (m_isDone)
                    return 1.0;
                // Capped at 1 for the case where explicit shares among the children add up to more
                // than 1.
                return Math.Min(1.0, m_lstChildren.Sum(c => c.MaximumPercent * c.Fraction));
            }
        }

        private void Report(string message)
        {
            ProgressItem root = this;
            while (root.m_parent != null)
                root = root.m_parent;
            if (root.m_handler == null)
                return;

            double percent;
            lock (m_lock)
                percent = root.Fraction;
            // The callback runs after the lock has been released.
            root.m_handler(this, percent, message, m_depth);
        }

        private sealed class Scope : IDisposable
        {
            private ProgressItem m_item;

            public Scope(ProgressItem item)
            {
                m_item = item;
            }

            public void Dispose()
            {
                // Clearing m_item makes a second Dispose do nothing, so Done runs at most once per
                // scope.
                if (m_item != null)
                    m_item.Done(null);
                m_item = null;
            }
        }
    }
}
