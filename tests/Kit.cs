/*
 * Test support for the grading tests. It builds check-data XML from code, turns the names of a
 * condition's checkable properties into the True/False argument string by reading that condition
 * class through reflection, and edits the answer database, which is loaded as an XML document,
 * before it is saved as a submission. It also searches the result tree and asserts on its items,
 * and it produces zip and encrypted byte blobs. TempSet owns a temporary answer-set folder plus
 * every submission file it writes, and deletes them all on Dispose. Construct the set, optionally
 * call Submit, then call Grade.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using AccessCM2007;
using Check;
using Ionic.Zip;

// 정적 상태(AccessCM, HasControlObject), 레지스트리, 스탠드인 데스크톱을 함께 쓰므로 차례로 돌린다.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AccessCMTests
{
    /// <summary>
    /// 테스트 도우미: data/sample/answer.accdb(정답 데이터베이스)에서 임시 정답 세트와 제출 파일을 만들고,
    /// 채점 정보 XML을 코드로 짓는다.
    /// </summary>
    static class Kit
    {
        public const string Password = "exam1";
        /// <summary>
        /// Resolved from the test assembly's own location, so the sample data must be deployed
        /// beside the test binaries under data/sample.
        /// </summary>
        public static readonly string Sample = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Kit).Assembly.CodeBase).LocalPath), "data", "sample");

        public static XDocument Answer()
        {
            return XDocument.Load(Path.Combine(Sample, "answer.accdb"));
        }

        public static string TempPath(string prefix)
        {
            // The GUID in N format adds 32 hex digits without hyphens, so repeated calls never
            // share a path.
            return Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
        }

        #region 채점 정보
        public static XElement Data(string name, params XElement[] items)
        {
            return new XElement("CheckData", new XAttribute("Name", name), items);
        }

        public static XElement Item(string name, int score, params object[] content)
        {
            return new XElement("Item", new XAttribute("Name", name), new XAttribute("Score", score), content);
        }

        public static XElement Cond(string type, params string[] args)
        {
            // Arguments are joined with ';', so an argument that itself contains ';' would be read
            // as two arguments.
            return new XElement("Condition", new XAttribute("Type", type), new XAttribute("Argument", string.Join(";", args)));
        }

        /// <summary>
        /// 조건 클래스의 ItemNames 순서대로 "True"/"False"를 ';'로 잇는다. on에 든 항목만 True.
        /// IsEqualField의 "유효성 검사 규칙" 자리는 문자열(rule)이다.
        /// </summary>
        public static string Flags(string type, string[] on, string rule = "")
        {
            // Passing true makes an unknown condition name throw instead of returning null.
            Type t = typeof(AccessCM).Assembly.GetType("AccessCM2007.CheckObject." + type + "Object", true);
            string[] names = (string[])t.GetField("ItemNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (string n in on)
                if (!names.Contains(n))
                    throw new ArgumentException(type + "에 없는 항목: " + n);
            // Example: Flags("IsEqualField", "캡션") yields "True" at the 캡션 position, "False" at
            // every other position, and the rule string (empty by default) at the validation-rule
            // position.
            return string.Join(";", names.Select(n => type == "IsEqualField" && n == "유효성 검사 규칙" ? rule : on.Contains(n).ToString()));
        }

        /// <summary>
        /// The params overload keeps call sites short. Calls that pass an explicit string[] plus a
        /// rule bind to the overload above instead.
        /// </summary>
        public static string Flags(string type, params string[] on)
        {
            return Flags(type, on, "");
        }
        #endregion

        #region 데이터베이스 편집
        public static XElement Named(this XDocument db, string tag, string name)
        {
            // Searches the whole document, so the name must be unique among all elements with that
            // tag. Single throws on zero matches or more than one.
            return db.Descendants(tag).Single(e => (string)e.Attribute("Name") == name);
        }

        public static XElement Named(this XElement parent, string tag, string name)
        {
            return parent.Elements(tag).Single(e => (string)e.Attribute("Name") == name);
        }

        /// <summary>폼 모듈에서 from을 to로 바꾼다.</summary>
        public static void EditModule(this XDocument db, string form, string from, string to)
        {
            XElement module = db.Named("Form", form).Element("Module");
            // Throwing when the text is absent stops an edit from silently doing nothing and
            // leaving a test that passes for the wrong reason. Replace changes every occurrence.
            if (!module.Value.Contains(from))
                throw new ArgumentException(from);
            module.Value = module.Value.Replace(from, to);
        }
        #endregion

        #region 결과
        /// <summary>
        /// Depth-first, pre-order search that returns the first match, or null when no item has
        /// that name.
        /// </summary>
        public static CheckResultItem Find(this CheckResultItem result, string name)
        {
            foreach (CheckResultItem child in result.Children)
            {
                if (child.Name == name)
                    return child;
                CheckResultItem found = child.Find(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void Passed(this CheckResultItem result, string name, int score)
        {
            CheckResultItem item = result.Find(name);
            // The grader's description goes into the assertion message, so a failure shows why the
            // item was marked wrong.
            Xunit.Assert.True(item.IsCorrect, name + ": " + item.Description);
            Xunit.Assert.Equal(score, item.Score);
        }

        public static void Failed(this CheckResultItem result, string name, string description)
        {
            CheckResultItem item = result.Find(name);
            Xunit.Assert.False(item.IsCorrect, name);
            // A failed item must also score 0, not just be flagged incorrect.
            Xunit.Assert.Equal(0, item.Score);
            Xunit.Assert.Equal(description, item.Description);
        }
        #endregion

        #region 묶음 파일
        /// <summary>폴더의 파일을 모두 담은 zip. password가 있으면 항목마다 암호를 건다.</summary>
        public static byte[] Zip(string dir, string password)
        {
            // UTF-8 entry names keep Korean file names intact.
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            using (MemoryStream ms = new MemoryStream())
            {
                // The password is set before any entry is added, because DotNetZip applies it to
                // entries added afterwards. A null password leaves the entries unencrypted.
                zip.Password = password;
                foreach (string file in Directory.GetFiles(dir))
                    zip.AddEntry(Path.GetFileName(file), File.ReadAllBytes(file));
                zip.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>src/Check/Encryption.cs 머리말의 형식: salt(16) IV(16) AES-256-CBC(PBKDF2-SHA256 10000회).</summary>
        public static byte[] Encrypt(byte[] plain, string password)
        {
            // A fresh random salt and IV are used on every call, so encrypting the same input
            // twice gives different bytes.
            byte[] salt = new byte[16], iv = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
                rng.GetBytes(iv);
            }
            byte[] key;
            // 32 derived bytes form the AES-256 key. The .NET Aes defaults are CBC with PKCS7
            // padding, which matches the layout in the summary.
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, 10000, HashAlgorithmName.SHA256))
                key = kdf.GetBytes(32);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform enc = aes.CreateEncryptor(key, iv))
                return salt.Concat(iv).Concat(enc.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
        }
        #endregion
    }

    /// <summary>
    /// 임시 폴더의 정답 세트: answer.accdb, check.xml, exam.zip, files.access.lst(이름, 암호, 파일 셋).
    /// </summary>
    sealed class TempSet : IDisposable
    {
        /// <summary>
        /// Initialized before the constructor body runs, giving each set its own folder.
        /// </summary>
        public readonly string Dir = Kit.TempPath("acmset");

        public TempSet(XElement checkData, string name = "테스트", string password = Kit.Password)
        {
            Directory.CreateDirectory(Dir);
            // If any copy or write fails, the partially built folder is deleted and the exception
            // is rethrown, because Dispose never runs for an object whose constructor threw.
            try
            {
                File.Copy(Path.Combine(Kit.Sample, "answer.accdb"), Path.Combine(Dir, "answer.accdb"));
                File.Copy(Path.Combine(Kit.Sample, "exam.zip"), Path.Combine(Dir, "exam.zip"));
                checkData.Save(Path.Combine(Dir, "check.xml"));
                // One line of tab-separated fields (set name, password, database, check data, exam
                // zip) ending in a newline, written as UTF-8 without a BOM.
                File.WriteAllText(Path.Combine(Dir, "files.access.lst"),
                    name + "\t" + password + "\tanswer.accdb\tcheck.xml\texam.zip\n", new UTF8Encoding(false));
            }
            catch
            {
                Directory.Delete(Dir, true);
                throw;
            }
        }

        /// <summary>정답 데이터베이스에 암호를 걸고 edit을 적용한 제출 파일 (Dir 밖에 둔다)</summary>
        public string Submit(Action<XDocument> edit = null, string password = Kit.Password)
        {
            // Every call reloads the sample answer, so edits from earlier submissions never carry
            // over.
            XDocument db = Kit.Answer();
            if (password != null)
                db.Root.SetAttributeValue("Password", password);
            // The edit runs after the password is set, so it can change or remove the password
            // too.
            if (edit != null)
                edit(db);
            string path = Path.Combine(Path.GetTempPath(), "acmsub" + Guid.NewGuid().ToString("N") + ".accdb");
            db.Save(path);
            // Submissions live in the temp folder outside Dir, so they are tracked here for
            // cleanup in Dispose.
            m_lstSubmissions.Add(path);
            return path;
        }

        public CheckResultItem Grade(string submission, ProgressItem.CallbackHandler handler = null)
        {
            // A new AccessCM is created over Dir for each grading and disposed as soon as Check
            // returns.
            using (AccessCM cm = new AccessCM(Dir))
                return cm.Check(submission, handler);
        }

        public CheckResultItem Grade(Action<XDocument> edit)
        {
            return Grade(Submit(edit));
        }

        readonly List<string> m_lstSubmissions = new List<string>();

        /// <summary>
        /// Deletes the set folder recursively first, then each submission file this set wrote.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(Dir, true);
            foreach (string file in m_lstSubmissions)
                File.Delete(file);
        }
    }
}
