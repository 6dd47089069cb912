/*
 * Reads grading data from an XML file or an in-memory byte array into a tree of CheckItem objects.
 * Both constructors hand their stream to Load, which checks the root, reads Name, builds the
 * top-level items and counts the items at every depth.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Check
{
    /// <summary>
    /// 채점 정보 파일입니다. UTF-8 XML:
    /// &lt;CheckData Name="..."&gt;&lt;Item Name="..." Score="5" Description="..."&gt;&lt;Condition Type="..." Argument="a;b"/&gt;&lt;Item .../&gt;&lt;/Item&gt;&lt;/CheckData&gt;
    /// </summary>
    public class CheckData
    {
        private readonly List<CheckItem> m_lstItems = new List<CheckItem>();

        public string Name { get; private set; }

        /// <summary>최상위 항목들입니다. (파일 순서)</summary>
        public IEnumerable<CheckItem> Items { get { return m_lstItems; } }

        /// <summary>모든 깊이의 항목 개수입니다.</summary>
        public int Count { get; private set; }

        /// <summary>파일에서 채점 정보를 읽습니다.</summary>
        public CheckData(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                Load(fs);
        }

        /// <summary>메모리(묶음 파일에서 꺼낸 내용)에서 채점 정보를 읽습니다.</summary>
        public CheckData(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
                Load(ms);
        }

        private void Load(Stream stream)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(stream);
            }
            catch (XmlException ex)
            {
                // XML parse errors are rewrapped, so callers handle a single exception type for
                // any unreadable file; the original error is kept as the inner exception.
                throw new InvalidDataException("채점 정보 파일을 읽을 수 없습니다. " + ex.Message, ex);
            }

            XElement root = doc.Root;
            // Only the local name is compared, so a root element in a namespace is still accepted.
            if (root == null || root.Name.LocalName != "CheckData")
                throw new InvalidDataException("채점 정보 파일이 아닙니다.");

            Name = (string)root.Attribute("Name") ?? string.Empty;
            foreach (XElement element in root.Elements().Where(e => e.Name.LocalName == "Item"))
                m_lstItems.Add(new CheckItem(element, 0));
            // Example: two top-level items, one of which has two children, give 1 + (1 + 2) = 4.
            Count = m_lstItems.Sum(i => i.TotalCount);
        }
    }
}
