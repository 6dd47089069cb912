/*
 * Exercises the public AccessCM calls end to end: answer sets read from the sample folder, from
 * temporary folders and from zip packages that may be encrypted, the choice of answer set by the
 * submission's password, refusal of files that can't be graded, exam export, opening documents and
 * the macro security setting. Most tests build a throwaway set with TempSet, make a submission
 * from it and read the CheckResultItem tree by item name with Passed, Failed and Find. Tests that
 * write packages or registry values undo them in finally blocks, so a failed assertion leaves
 * nothing behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AccessCM2007;
using Check;
using Microsoft.Win32;
using Xunit;
using static AccessCMTests.Kit;

namespace AccessCMTests
{
    /// <summary>
    /// AccessCM의 공개 호출: 정답 세트(폴더, 묶음 파일), 제출 파일 판별, 시험 파일 내보내기, 문서 열기, 매크로 보안
    /// </summary>
    public class AnswerSetTests
    {
        /// <summary>
        /// One 5-point item whose only condition compares the 성인고객 query; the set is named 묶음 채점,
        /// which the tests read back as the result name.
        /// </summary>
        static XElement QueryData()
        {
            return Data("묶음 채점", Item("쿼리", 5, Cond("IsEqualQuery", "성인고객")));
        }

        [Fact]
        public void FolderAnswerSet_GradesTheShippedSubmission()
        {
            using (AccessCM cm = new AccessCM(Sample))
            {
                // The sample folder holds one answer set, so exactly one source name is listed.
                Assert.Equal(new[] { "고객 관리 예제" }, cm.SourceNames);

                CheckResultItem result = cm.Check(Path.Combine(Sample, "submission.accdb"), null);

                Assert.Equal("고객 관리 예제", result.Name);
                // 45 matches the passed leaves checked below, 5 + 10 + 10 + 10 + 10, so the failed
                // 나이 필드, the query and the warning item add nothing to it.
                Assert.Equal(45, result.Score);
                result.Passed("이름 필드", 5);
                result.Failed("나이 필드", "캡션 속성의 값('연령')이 정답('나이')과 다릅니다.");
                Assert.Equal(5, result.Find("테이블").Score);
                result.Passed("나이 유효성 검사", 10);
                result.Passed("고객주문 관계", 10);
                Assert.False(result.Find("성인고객 쿼리").IsCorrect);
                result.Passed("고객관리 폼", 10);
                result.Passed("보고서 열기", 10);
                // 화면 구성 is expected to come back flagged as a warning rather than tested for pass
                // or fail.
                Assert.True(result.Find("화면 구성").IsWarning);
            }
        }

        [Theory]
        [InlineData(null, null)]           // 그냥 zip
        [InlineData(null, "zippw")]        // 항목마다 암호가 걸린 zip
        [InlineData("pkgpw", "zippw")]     // 암호화한 묶음 파일
        public void PackageAnswerSet_GradesSubmission(string decryptPassword, string filePassword)
        {
            using (TempSet set = new TempSet(QueryData(), "묶음"))
            {
                // The zip is built first, with or without a password on each entry, and the
                // encryption, when asked for, wraps the whole zip; decryptPassword therefore opens
                // the outer layer and filePassword the entries inside.
                byte[] package = Zip(set.Dir, filePassword);
                if (decryptPassword != null)
                    package = Encrypt(package, decryptPassword);
                string path = set.Dir + ".pkg";
                File.WriteAllBytes(path, package);
                foreach (string file in Directory.GetFiles(set.Dir))
                    File.Delete(file);   // 정답 세트는 묶음 안에만 있다
                try
                {
                    // Both passwords are passed even when null, which covers the plain zip case.
                    using (AccessCM cm = new AccessCM(path, decryptPassword, filePassword))
                    {
                        Assert.Equal(new[] { "묶음" }, cm.SourceNames);
                        CheckResultItem result = cm.Check(set.Submit(), null);
                        Assert.Equal("묶음 채점", result.Name);
                        result.Passed("쿼리", 5);
                    }
                }
                finally
                {
                    // The package lies beside the set's folder, not inside it, so the test removes
                    // it itself.
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void WrongDecryptPassword_FailsWithAMessage()
        {
            using (TempSet set = new TempSet(QueryData()))
            using (AccessCM cm = new AccessCM())
            {
                string path = set.Dir + ".pkg";
                File.WriteAllBytes(path, Encrypt(Zip(set.Dir, null), "right"));
                try
                {
                    // Any exception type is accepted; the test pins only that a message is given
                    // and that the failed call left no source registered.
                    Exception ex = Assert.ThrowsAny<Exception>(() => cm.AddSourceFromPackage(path, "wrong", null));
                    Assert.False(string.IsNullOrEmpty(ex.Message));
                    Assert.Empty(cm.SourceNames);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void MissingFolderListOrPackage_Throws()
        {
            // missing is never created, while empty is a real folder with no files, which
            // AddSourceFromDirectory must reject with FileNotFoundException rather than
            // DirectoryNotFoundException.
            string missing = TempPath("acmnone");
            string empty = TempPath("acmempty");
            Directory.CreateDirectory(empty);
            try
            {
                using (AccessCM cm = new AccessCM())
                {
                    Assert.Throws<DirectoryNotFoundException>(() => cm.AddSourceFromDirectory(missing));
                    Assert.Throws<FileNotFoundException>(() => cm.AddSourceFromDirectory(empty));
                    // A package path that doesn't exist also gives FileNotFoundException.
                    Assert.Throws<FileNotFoundException>(() => cm.AddSourceFromPackage(missing + ".pkg", null, null));
                }
            }
            finally
            {
                Directory.Delete(empty);
            }
        }

        [Fact]
        public void Check_FindsTheAnswerSetByTheSubmissionsPassword()
        {
            using (TempSet a = new TempSet(Data("가 채점", Item("쿼리", 1, Cond("IsEqualQuery", "성인고객")))))
            using (TempSet b = new TempSet(Data("나 채점", Item("쿼리", 2, Cond("IsEqualQuery", "성인고객"))), "나", "pwB"))
            using (AccessCM cm = new AccessCM())
            {
                string answer = Path.Combine(a.Dir, "answer.accdb");
                // Source 다 reuses a's answer, check and exam files under a third password, so only
                // the password tells it apart from 가.
                cm.AddSource("가", "pwA", answer, Path.Combine(a.Dir, "check.xml"), Path.Combine(a.Dir, "exam.zip"));
                cm.AddSourceFromDirectory(b.Dir);
                cm.AddSource("다", "pwC", answer, Path.Combine(a.Dir, "check.xml"), Path.Combine(a.Dir, "exam.zip"));

                // Sources keep the order they were added in, whether they came from AddSource or
                // from a folder, and FindIndexByName gives that position, or -1 when the name is
                // absent.
                Assert.Equal(new[] { "가", "나", "다" }, cm.SourceNames);
                Assert.Equal(1, cm.FindIndexByName("나"));
                Assert.Equal(-1, cm.FindIndexByName("라"));

                Assert.Equal("가 채점", cm.Check(a.Submit(null, "pwA"), null).Name);
                // A submission built from set a but carrying pwB is graded with 나's check file, so
                // the answer set is picked by password and not by where the file came from; the
                // score 2 is the points of 나's only item.
                CheckResultItem result = cm.Check(a.Submit(null, "pwB"), null);
                Assert.Equal("나 채점", result.Name);
                Assert.Equal(2, result.Score);
            }
        }

        [Theory]
        [InlineData("no password", "해당 파일은 채점 서비스를 제공하지 않는 파일입니다.")]
        [InlineData("other password", "해당 파일은 채점 서비스를 제공하지 않는 파일입니다.")]
        [InlineData("not a database", "해당 파일은 액세스 파일이 아닙니다.")]
        [InlineData("locked answer", "암호가 올바르지 않습니다.")]
        public void Check_RefusesAFileItCannotGrade(string kind, string message)
        {
            using (TempSet set = new TempSet(QueryData()))
            {
                // Four refusals: a submission with no password, one with a password no source
                // knows, a file whose XML root is renamed so it isn't read as a database, and a
                // normal submission whose answer file is given a password that doesn't open it.
                string file = kind == "no password" ? set.Submit(null, null)
                    : kind == "other password" ? set.Submit(null, "other")
                    : kind == "locked answer" ? set.Submit()
                    : set.Submit(db => db.Root.Name = "NotADatabase");
                if (kind == "locked answer")        // 정답 파일을 읽다가 실패한다
                {
                    XDocument answer = XDocument.Load(Path.Combine(set.Dir, "answer.accdb"));
                    answer.Root.SetAttributeValue("Password", "locked");
                    answer.Save(Path.Combine(set.Dir, "answer.accdb"));
                }
                // Counts the OMain windows before grading, so the check after the failure can show
                // that grading left no Access running beyond those already open.
                int running = WeldeniaCustom.Window.FindWindow("OMain", null).Length;

                InCheckingException ex = Assert.Throws<InCheckingException>(() => set.Grade(file));
                // The expected text is on InnerException, not on the InCheckingException itself.
                Assert.Equal(message, ex.InnerException.Message);
                Assert.Equal(running, WeldeniaCustom.Window.FindWindow("OMain", null).Length);     // 두 액세스 모두 끝났다
            }
        }

        [Fact]
        public void Check_MissingFileThrowsFileNotFound()
        {
            // A submission path that doesn't exist fails with FileNotFoundException instead of the
            // InCheckingException used for files that exist but can't be graded.
            using (AccessCM cm = new AccessCM(Sample))
                Assert.Throws<FileNotFoundException>(() => cm.Check(TempPath("acmnone") + ".accdb", null));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExportExamToFile_ExtractsTheExam(bool fromPackage)
        {
            string outDir = TempPath("acmexam");
            Directory.CreateDirectory(outDir);
            using (TempSet set = new TempSet(QueryData()))
            {
                string package = set.Dir + ".pkg";
                File.WriteAllBytes(package, Encrypt(Zip(set.Dir, "zippw"), "pkgpw"));
                try
                {
                    using (AccessCM cm = fromPackage ? new AccessCM(package, "pkgpw", "zippw") : new AccessCM(set.Dir))
                    {
                        // Index 0 is the only source; the returned value is the file name written
                        // into outDir, not a full path.
                        string name = cm.ExportExamToFile(0, outDir);

                        Assert.Equal("exam.accdb", name);
                        XDocument exam = XDocument.Load(Path.Combine(outDir, name));
                        // The exported file keeps the Password attribute the set was built with,
                        // and the same result is required whether the set was read from the folder
                        // or from the encrypted package.
                        Assert.Equal(Password, (string)exam.Root.Attribute("Password"));
                    }
                }
                finally
                {
                    File.Delete(package);
                    Directory.Delete(outDir, true);
                }
            }
        }

        [Fact]
        public void OpenDocumentAndOpenFile_OpenTheFileInAVisibleAccess()
        {
            using (TempSet set = new TempSet(QueryData()))
            using (AccessCM cm = new AccessCM(set.Dir))
            {
                object app;
                // OpenDocument hands back the Access application through app and returns the
                // handle of its main window, which the assertions compare.
                int hWnd = cm.OpenDocument(set.Submit(), 0, out app);
                var access = (Microsoft.Office.Interop.Access.Application)app;
                try
                {
                    Assert.Equal(access.hWndAccessApp(), hWnd);
                    Assert.True(access.Visible);
                    Assert.Contains(access.CurrentDb().TableDefs.Cast<Microsoft.Office.Interop.Access.Dao.TableDef>(), td => td.Name == "고객");
                }
                finally
                {
                    // Killing by handle in finally closes this Access even when an assertion above
                    // fails.
                    new WeldeniaCustom.Window(new IntPtr(hWnd), null).Kill();
                }

                string file = set.Submit();
                // Taking the OMain windows first lets Single pick out the one window OpenFile
                // created, and it fails if there are none or several.
                WeldeniaCustom.Window[] before = WeldeniaCustom.Window.FindWindow("OMain", null);
                cm.OpenFile(file);
                WeldeniaCustom.Window opened = WeldeniaCustom.Window.FindWindow("OMain", null).Single(w => !before.Any(b => b.Handle == w.Handle));
                // The editor window's caption carries the opened file's name, so exactly one such
                // window must exist for this Access.
                WeldeniaCustom.Window[] vbe = WeldeniaCustom.Window.FindWindow(null, new[] { "Microsoft Visual Basic for Applications - " + Path.GetFileName(file) });
                Assert.Single(vbe);
                opened.Kill();
                // Killing the Access window must take its editor window with it.
                Assert.False(vbe[0].Exists);
            }
        }

        [Fact]
        public void MacroSecurity_IsTurnedOnAndDisposeRestoresItAndRemovesTempFiles()
        {
            // This key lives under Access 15.0, the version that cm.Version is expected to report
            // below.
            const string keyName = @"Software\Microsoft\Office\15.0\Access\Security";
            // read gives null when the key or the value is missing, and write deletes the value on
            // null, so the finally block can restore even an absent setting.
            Func<object> read = () => { using (RegistryKey k = Registry.CurrentUser.OpenSubKey(keyName)) return k == null ? null : k.GetValue("VBAWarnings"); };
            Action<object> write = value =>
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(keyName))
                    if (value == null) k.DeleteValue("VBAWarnings", false); else k.SetValue("VBAWarnings", value, RegistryValueKind.DWord);
            };
            object old = read();
            // Starting from 2 makes both steps visible: the change to 1 while cm lives and the
            // return to 2 after Dispose.
            write(2);
            string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "accesscm.test.tmp");
            try
            {
                using (AccessCM cm = new AccessCM())
                {
                    Assert.Equal("15.0", cm.Version);
                    Assert.Equal(1, Convert.ToInt32(read()));
                    Assert.True(cm.IsMacroAllEnabled());
                    File.WriteAllText(temp, "x");
                }
                Assert.Equal(2, Convert.ToInt32(read()));
                // A file of this name written while cm is alive must be gone once cm is disposed.
                Assert.False(File.Exists(temp));
            }
            finally
            {
                write(old);
                // Deleting again in finally covers a failed assertion; File.Delete does nothing
                // when the file is already gone.
                File.Delete(temp);
            }
        }
    }
}
