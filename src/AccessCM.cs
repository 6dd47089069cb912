using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Microsoft.Office.Interop.Access;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Access.Dao;
using Microsoft.Vbe.Interop;

using Ionic.Zip;

using WeldeniaCustom;
using Window = WeldeniaCustom.Window;

using Check;

using AccessCM2007.CheckObject;

namespace AccessCM2007
{
    /// <summary>
    /// Owns the list of registered answer sources and the passwords of each package they came from.
    /// Sources are only ever appended, and their list index is what Check, ExportExamToFile and
    /// OpenDocument take.
    /// </summary>
    public class AccessCM : IDisposable
    {
        #region const

        // Error Messages
        const string ERROR_NOT_SUPPORTED_FILE = "해당 파일은 액세스 파일이 아닙니다.";
        const string ERROR_NOT_AVAILABLE_SERVICE = "해당 파일은 채점 서비스를 제공하지 않는 파일입니다.";

        // Progress Messages
        const string PROGRESS_FILE_CHECKING_BEGIN = "채점을 위해 파일을 확인하고 있습니다.";
        const string PROGRESS_FILE_CHECKING_END = "채점을 위한 파일 확인이 끝났습니다.";
        const string PROGRESS_READ_DATA_BEGIN = "액세스 파일을 읽고 있습니다.";
        const string PROGRESS_READ_DATA_END = "액세스 파일을 모두 읽었습니다.";
        const string PROGRESS_CHECK_STARTING = "채점을 시작합니다.";
        const string PROGRESS_CHECK_ITEM = "{0} 항목을 채점하고 있습니다.";
        const string PROGRESS_CHECK_END = "채점이 끝났습니다.";
        const string PROGRESS_ACCESS_CLOSING = "액세스 프로그램을 종료하고 있습니다.";
        const string PROGRESS_ALL_END = "채점이 완료됐습니다.";

        const string EXCEPTION_MSG_NO_PROGRAM_INSTALLED = "Microsoft Office Access 2007이 설치되지 않았습니다.\r\n채점 기능을 사용하기 위해서는 Microsoft Office Access 2007 버전이 필요합니다.";
        const string EXCEPTION_MSG_PROGRAM_VERSION_LOW = "설치된 버전이 Microsoft Office Access 2007 보다 낮습니다.\r\n채점 기능을 사용하기 위해서는 Microsoft Office Access 2007 버전이 필요합니다.";
        const string EXCEPTION_MSG_PROGRAM_BUILD_LOW = "Microsoft Office Excel 2007 의 버전이 낮습니다.\r\n최소 서비스팩2 버전으로 업데이트하지 않으면 채점되지 않는 기능이 있을 수 있습니다.";
        

        /// <summary>
        /// Name of the index listing the answer sources, one tab-separated line per source.
        /// AddSourceFromPackage reads it as a package entry and AddSourceFromDirectory reads it as
        /// a file in the directory root.
        /// </summary>
        const string FILEINFO_NAME = "files.access.lst";
        const string PROC_TYPE_SUB = "Sub ";
        const string PROC_TYPE_FUNCTION = "Function ";

        /// <summary>
        /// Formatted with the Access version string, so a version of "12.0" gives the
        /// HKEY_CURRENT_USER path Software\Microsoft\Office\12.0\Access\Security used by the three
        /// macro security methods.
        /// </summary>
        const string SECURITY_REGISTRY_KEY = "Software\\Microsoft\\Office\\{0}\\Access\\Security";
        const string SECURITY_VALUE = "VBAWarnings";
        #endregion

        #region variable

        /// <summary>
        /// Shared generator for temporary file suffixes and embedded macro names, used by Check and
        /// by the static RunEmbededMacro.
        /// </summary>
        static Random Randomizer = new Random();

        /// <summary>
        /// 채점 정보 리스트
        /// </summary>
        List<SourceFileInfo> m_lstSourceInfo = new List<SourceFileInfo>();

        /// <summary>
        /// 묶음 파일 리스트
        /// </summary>
        Dictionary<string, PackageInfo> m_lstPackage = new Dictionary<string, PackageInfo>();

        /// <summary>
        /// 프로그램 버전
        /// </summary>
        string m_szVersion = String.Empty;
        /// <summary>
        /// VBAWarnings value found before EnableAllMacro wrote 1. Zero covers both a missing value
        /// and a stored zero, and in that case RecoverMacroSecurity deletes the value instead of
        /// writing it back.
        /// </summary>
        uint m_dwSecurityRecovery = 0;
        /// <summary>
        /// Set only by EnableAllMacro and cleared by RecoverMacroSecurity, so the registry is
        /// restored at most once per change.
        /// </summary>
        bool m_didChangeSecurity = false;
        bool m_isDisposed = false;
        /// <summary>
        /// Static, so every instance shares it. Check waits on it before starting and clears it
        /// after the closing step, and IsChecking reports it.
        /// </summary>
        static bool isChecking = false;

        /// <summary>
        /// Full path of the file under check, set at the start of Check and left in place
        /// afterwards.
        /// </summary>
        string m_szCurrentTargetSource = String.Empty;

        /// <summary>
        /// The instance that started the most recent Check, reachable through CurrentCM by code
        /// that has no reference to it.
        /// </summary>
        static AccessCM m_stCurrentCM = null;
        #endregion

        #region function

        /// <summary>
        /// Yields names lazily in registration order, so when names are distinct the position of a
        /// name here matches the index FindIndexByName returns for it.
        /// </summary>
        public IEnumerable<string> SourceNames
        {
            get
            {
                foreach(SourceFileInfo _item in m_lstSourceInfo)
                    yield return _item.Name;
            }
        }
        internal string CurrentTargetSource
        {
            get { return m_szCurrentTargetSource; }
        }
        internal static AccessCM CurrentCM
        {
            get { return m_stCurrentCM; }
        }
        public string Version
        {
            get { return m_szVersion; }
        }
        /// <summary>
        /// Reflects the static flag, so it is true while any instance is checking, not only this
        /// one.
        /// </summary>
        public bool IsChecking
        {
            get { return isChecking; }
        }
        
        /// <summary>
        /// VersionCheck has to run first because IsMacroAllEnabled and EnableAllMacro build the
        /// registry path from m_szVersion. IsMacroAllEnabled also creates the Security key when it
        /// is missing, which EnableAllMacro needs because it opens the key without creating it.
        /// </summary>
        public AccessCM()
        {
            // 생성자
            m_szVersion = VersionCheck();
            if (!IsMacroAllEnabled())
            {
                EnableAllMacro();
            }

            // 색상 리스트 초기화
            InitializeColorStrings();
        }

        /// <summary>
        /// Same setup as the default constructor, then registers every source listed in the
        /// package; decryptPassword may be empty for an unencrypted package.
        /// </summary>
        public AccessCM(string filename, string decryptPassword, string filePassword)
        {
            // 생성자
            m_szVersion = VersionCheck();
            if (!IsMacroAllEnabled())
            {
                EnableAllMacro();
            }

            // 색상 리스트 초기화
            InitializeColorStrings();

            AddSourceFromPackage(filename, decryptPassword, filePassword);
        }

        /// <summary>
        /// Same setup as the default constructor, then registers every source listed in the index
        /// file of the given directory.
        /// </summary>
        public AccessCM(string directory)
        {
            // 생성자
            m_szVersion = VersionCheck();
            if (!IsMacroAllEnabled())
            {
                EnableAllMacro();
            }

            // 색상 리스트 초기화
            InitializeColorStrings();
            
            AddSourceFromDirectory(directory);
        }

        /// <summary>
        /// Runs Dispose when the object was never disposed, so the registry value is restored in
        /// that case too.
        /// </summary>
        ~AccessCM()
        {
            // GC를 위한 fallback
            Dispose();
        }

        /// <summary>
        /// Calls after the first do nothing because of m_isDisposed.
        /// </summary>
        public void Dispose()
        {
            // 객체 제거
            if (!m_isDisposed)
            {
                // Forcing a collection and waiting for finalizers releases COM wrappers that are
                // no longer reachable before the temporary files are deleted.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Deletes every accesscm.* file in the local application data folder, including
                // files left by other instances or earlier runs. A file that cannot be deleted is
                // only reported on the console.
                foreach (string file in Directory.EnumerateFiles(localPath, "accesscm.*"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(file + " 파일을 삭제하지 못했습니다.");
                    }
                }

                // Restores VBAWarnings only when this instance changed it.
                RecoverMacroSecurity();

                m_isDisposed = true;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Grades one file and returns the root of a CheckResultItem tree. Any exception during the
        /// work is recorded and the two Access instances are still closed. The exception (or its
        /// inner exception, when it has one) is then thrown inside InCheckingException. The given
        /// file itself is never opened; a copy in the local application data folder is.
        /// </summary>
        public CheckResultItem Check(string _szFilename, ProgressItem.CallbackHandler _handler)
        {
            // Polls every 250 ms until the static flag is cleared by a check running in this or
            // any other instance.
            if (isChecking == true)
            {
                while (isChecking == true)
                {
                    Thread.Sleep(250);
                }
            }

            if (!File.Exists(_szFilename))
                throw new FileNotFoundException();

            // Stored as a full path so CurrentTargetSource stays meaningful if the working
            // directory changes.
            m_szCurrentTargetSource = Path.GetFullPath(_szFilename);

            isChecking = true;
            m_stCurrentCM = this;

            Exception exception = null;
            // One random number names both temporary files so they belong together. With 12345
            // they are accesscm.12345.target.tmp and accesscm.12345.sourcePath.tmp, and Dispose
            // later removes both through the accesscm.* pattern.
            int randomValue = Randomizer.Next();

            string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string targetFileName = localPath + "\\accesscm." + randomValue + ".target.tmp";
            string sourceFileName = localPath + "\\accesscm." + randomValue + ".sourcePath.tmp";

            // Declared outside the try so the finally block can close whichever of them were
            // created.
            Microsoft.Office.Interop.Access.Application appSource = null;
            Microsoft.Office.Interop.Access.Application appTarget = null;
            ACMFile dbSource = null;
            ACMFile dbTarget = null;
            CheckItem currentCheckItem = null;
            CheckResultItem result = null;

            // 진행상황 콜백 등록
            ProgressItem total = new ProgressItem("Total", _handler);
            // The four phases are children of total, weighted below as 5%, 45%, 45% and 5%, which
            // add up to the whole.
            ProgressItem find = new ProgressItem("데이터 찾기", total);
            ProgressItem readFiles = new ProgressItem("데이터 읽기", total);
            ProgressItem check = new ProgressItem("채점하기", total);
            ProgressItem closing = new ProgressItem("마무리", total);

            find.MaximumPercent = 0.05;
            readFiles.MaximumPercent = 0.45;
            check.MaximumPercent = 0.45;
            closing.MaximumPercent = 0.05;

            try
            {
                #region 1. 데이터 찾기
                // Two separate Access instances: one for the answer database and one for the
                // submitted database.
                appSource = CreateAccessApplication();
                appTarget = CreateAccessApplication();
                total.Begin(PROGRESS_CHECK_STARTING);

                int findIndex = 0;

                // Overwrites any earlier copy with the same name. All later steps use this copy,
                // so the submitted file is left unchanged.
                File.Copy(_szFilename, targetFileName, true);

                SourceFileInfo source;
                using(find.Begin(PROGRESS_FILE_CHECKING_BEGIN))
                {
                    // Throws when no registered password opens the copy, or when the copy turns
                    // out to need no password; either ends the check through the outer catch.
                    findIndex = FindReferenceIndex(appSource, targetFileName, find);
                    source = m_lstSourceInfo[findIndex];
                }
                #endregion
                #region 2. 파일 읽기

                // Reports the matched source name through the callback before the slower reading
                // phase begins.
                if (_handler != null)
                    _handler(null, 0, source.Name, 0);

                // 원본데이터 읽기
                CheckData checkData = CheckDataFromSource(findIndex);

                #region 2.2. 데이터 읽기

                using(readFiles.Begin(PROGRESS_READ_DATA_BEGIN))
                {
                    #region 2.1. 원본파일, 시험파일 읽기

                    ProgressItem readSource = new ProgressItem("정답 파일 읽기", readFiles);
                    ProgressItem readTarget = new ProgressItem("사용자 파일 읽기", readFiles);

                    // The answer database is written to the second temporary file before ACMFile
                    // opens it.
                    ExtractSourceFile(findIndex, sourceFileName);
                    // The answer copy is opened with an empty password. The submitted copy uses
                    // the password of the matched source, the one FindReferenceIndex proved opens
                    // it.
                    dbSource = new ACMFile(source.Name, appSource, sourceFileName, String.Empty, readSource);
                    dbTarget = new ACMFile(_szFilename, appTarget, targetFileName, source.Password, readTarget);

                    #endregion
                }

                #endregion

                #endregion

                #region 3. 채점
                using(check.Begin(PROGRESS_CHECK_STARTING))
                {
                    #region 3.1. 변수 초기화

                    // checkResultIndex advances once per visited item, so checkData.Count must be
                    // at least the number of items visited or indexing checkingProgresses fails.
                    int checkResultIndex = 0;
                    int checkListCount = checkData.Count;
                    ProgressItem[] checkingProgresses = new ProgressItem[checkListCount];
                    for (int i = 0; i < checkListCount; i++)
                        checkingProgresses[i] = new ProgressItem((i + 1) + "번 채점 항목", check);

                    // The three stacks hold, in order: pending items in depth-first order; the
                    // chain of items with children whose subtrees are still open; and the result
                    // nodes of that chain, with the root result at the bottom.
                    Stack<CheckItem> stackCheckInput = new Stack<CheckItem>();
                    Stack<CheckItem> stackCheckProgressed = new Stack<CheckItem>();
                    Stack<CheckResultItem> stackCheckResult = new Stack<CheckResultItem>();

                    // Root result node named after the check data. It stays at the bottom of
                    // stackCheckResult and is what Check returns.
                    result = new CheckResultItem(checkData.Name, string.Empty, 100);
                    stackCheckResult.Push(result);

                    // Pushed in reverse so the first root item is popped first.
                    foreach (CheckItem rootItem in checkData.Items.Reverse())
                        stackCheckInput.Push(rootItem);

                    #endregion

                    #region 3.2. 채점 항목

                    while (stackCheckInput.Count > 0)
                    {
                        // Each popped item gets a fresh result node that is filled in below.
                        CheckItem currentItem = stackCheckInput.Pop();

                        CheckResultItem currentResult = new CheckResultItem(currentItem);
                        int currentDepth = currentItem.Depth;

                        // Closes every open subtree at the same or a deeper level. For example,
                        // with A (depth 0) holding a child A1 (depth 1) and followed by B (depth
                        // 0), popping B finds A on top with depth 0 >= 0. A's result is then
                        // popped and added to the root before B is handled.
                        while (stackCheckProgressed.Count > 0 && stackCheckProgressed.Peek().Depth >= currentDepth)
                        {
                            // 진행중에 있던 폴더로 올라간다.
                            // 만일 기존에 있던 폴더보다 깊으면 아무것도 할 수 없다.

                            CheckResultItem parentResult = stackCheckResult.Pop();
                            // 부모를 본다
                            stackCheckResult.Peek().AddItem(parentResult);

                            stackCheckProgressed.Pop();
                        }

                        stackCheckProgressed.Push(currentItem);

                        #region 3.2.1. 항목 비교
                        // Begins the progress slot for this item. The same slot is passed to
                        // CheckCondition below as checkingProgresses[checkResultIndex - 1],
                        // because the index has already been advanced.
                        using (checkingProgresses[checkResultIndex++].Begin(currentItem.Name + " 항목을 채점 중입니다."))
                        {
                            // Remembered so that an exception leaving this item can be tagged with
                            // its name in the outer catch.
                            currentCheckItem = currentItem;
                            if (currentItem.HasCondition)
                            {
                                // 조건 항목에 대한 처리
                                try
                                {
                                    CheckResultItem checkResult
                                        = CheckCondition(dbSource, dbTarget, currentItem, checkingProgresses[checkResultIndex - 1]);
                                    // A result with no children takes the item's full score when
                                    // the condition passes and 0 otherwise. A result that already
                                    // has children is ANDed with the condition and keeps its score
                                    // only while still correct.
                                    if (!currentResult.HasChild)
                                    {
                                        currentResult.Score = (checkResult.IsCorrect == true) ? currentItem.Score : 0;
                                        currentResult.IsCorrect = checkResult.IsCorrect;
                                        currentResult.Description = checkResult.Description;
                                    }
                                    else
                                    {
                                        currentResult.IsCorrect = currentResult.IsCorrect && checkResult.IsCorrect;
                                        currentResult.Score = currentResult.IsCorrect ? currentResult.Score : 0;
                                        currentResult.Description = checkResult.Description;
                                    }
                                }
                                catch (InvalidCheckDataException ex)
                                {
                                    // Invalid check data scores the item 0 and flags it as a
                                    // warning carrying the exception message; the check then
                                    // continues with the next item.
                                    currentResult.Score = 0;
                                    currentResult.IsCorrect = false;
                                    currentResult.IsWarning = true;
                                    currentResult.Description = ex.Message;
                                }
                                catch (InteropOfficeException ex)
                                {
                                    // An InteropOfficeException, which RunEventProcedure throws
                                    // when no module can be added, scores 0 and flags an error.
                                    // Any other exception is not caught here and ends the whole
                                    // check.
                                    currentResult.Score = 0;
                                    currentResult.IsCorrect = false;
                                    currentResult.IsError = true;
                                    currentResult.Description = ex.Message;
                                }

                                // Closes forms, reports and message boxes that the conditions
                                // opened in both instances, so they do not affect the next item.
                                // This is skipped when an uncaught exception leaves the item.
                                CloseAll(dbSource.Application);
                                CloseAll(dbTarget.Application);
                            }
                            else if (!currentItem.HasChildItem)
                            {
                                // 조건이 없지만 하위 항목이 없는 경우
                                if (currentItem.Score == 0)
                                {
                                    // An item with no conditions and no children is a plain entry:
                                    // a zero score shows its description as a warning, and any
                                    // other score is granted in full.
                                    currentResult.IsWarning = true;
                                    currentResult.Description = currentItem.Description;
                                }
                                else
                                    currentResult.Score = currentItem.Score;
                            }
                            // Cleared once the item finishes, so an exception raised while moving
                            // between items is not tagged with a finished item.
                            currentCheckItem = null;
                        }
                        #endregion

                        // A leaf is attached to the current parent right away and removed from the
                        // open chain, so stackCheckProgressed only ever holds items with children.
                        if (!currentItem.HasChildItem)
                        {
                            // 하위 항목이 없다면 채점 항목들을 넣는다.
                            stackCheckResult.Peek().AddItem(currentResult);
                            stackCheckProgressed.Pop();
                        }
                        else
                        {
                            // 하위 항목이 있다면
                            // 채점 결과를 임시로 넣어두고 채점할 항목을 넣는다.

                            stackCheckResult.Push(currentResult);

                            // The result of an item with children stays pushed as a parent. When
                            // it is already incorrect its children are never queued, so the
                            // subtree is skipped and the node is attached with only what it
                            // already holds when the unwinding reaches it.
                            if (!currentResult.IsCorrect)
                                continue;

                            // Reversed for the same reason as the root items, so children are
                            // checked in their listed order.
                            foreach (CheckItem child in currentItem.Children.Reverse())
                                stackCheckInput.Push(child);
                        }
                    }
                    // After the last item, attaches each still-open subtree to its parent until
                    // only the root result is left on stackCheckResult.
                    while (stackCheckProgressed.Count > 0)
                    {
                        CheckResultItem parentResult = stackCheckResult.Pop();
                        stackCheckResult.Peek().AddItem(parentResult);

                        stackCheckProgressed.Pop();
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only one level of InnerException is unwrapped before the exception is stored and
                // rethrown after cleanup.
                exception = (ex.InnerException != null) ? ex.InnerException : ex;
                // Adds the name of the item being checked under the "CheckItem" key of the
                // exception's Data.
                if (currentCheckItem != null)
                    exception.Data.Add("CheckItem", currentCheckItem.Name);

            }
            finally
            {
                // When an ACMFile was built, its Dispose handles its Access instance; otherwise
                // the bare instance is quit directly, so each created instance is shut down once.
                using(closing.Begin(PROGRESS_ACCESS_CLOSING))
                {
                    if (dbSource != null)
                    {
                        dbSource.Dispose();
                        dbSource = null;
                    }
                    else if (appSource != null)
                        appSource.Quit(AcQuitOption.acQuitSaveAll);
                    if (dbTarget != null)
                    {
                        dbTarget.Dispose();
                        dbTarget = null;
                    }
                    else if (appTarget != null)
                        appTarget.Quit(AcQuitOption.acQuitSaveAll);
                }
            }
            // Runs after cleanup whether or not the check failed. The static flag is cleared
            // before any stored exception is rethrown, so a failed check does not block later
            // ones.
            total.Done(PROGRESS_ALL_END);

            isChecking = false;

            if (exception != null)
                throw new InCheckingException(exception);

            return result;
        }
        #region 3.3. 조건항목 채점

        /// <summary>
        /// Runs the conditions in order and ANDs their results, stopping at the first failure. The
        /// returned description therefore belongs to the failing condition, or to the last one when
        /// all pass. A condition type without a matching class is skipped and counts as passed. An
        /// exception from a check becomes a failure whose description holds the message. With no
        /// conditions, the result is correct with an empty description.
        /// </summary>
        internal CheckResultItem CheckCondition(ACMFile _src, ACMFile _target, CheckItem _item, ProgressItem progressItem)
        {
            // One progress slot per condition, so ConditionCount must match the number of
            // conditions enumerated.
            ProgressItem[] progressItems = new ProgressItem[_item.ConditionCount];
            for (int i = 0; i < _item.ConditionCount; i++)
                progressItems[i] = new ProgressItem((i + 1) + "번 조건항목", progressItem);

            bool returnValue = true;
            string desc = String.Empty;

            int frontIndex = 0;
            foreach (CheckCondition condition in _item.Conditions)
            {
                using(progressItems[frontIndex++].Begin(null))
                {
                    bool result = true;
                    // Recreated for every condition, so check objects keep no state between
                    // conditions.
                    ICheckObject obj = GetConditionMethod(condition.Type);
                    if (obj == null)
                        continue;

                    try
                    {
                        // Arguments are separated by semicolons with no trimming, so
                        // "Table1;Field1" reaches the check object as ["Table1", "Field1"].
                        string[] args = condition.Argument.Split(';');
                        result = obj.Check(_src, _target, args, out desc);
                    }
                    catch (Exception ex)
                    {
                        desc = "채점 중 오류 발생: " + ex.Message;
                        result = false;
                    }

                    // Once false, returnValue stays false, and the loop stops here.
                    returnValue &= result;
                    if (returnValue == false)
                        break;
                }
            }

            return new CheckResultItem(_item, returnValue, desc);
        }

        /// <summary>
        /// Maps a condition type to a class by name, so "Table" becomes
        /// AccessCM2007.CheckObject.TableObject. Type.GetType with a name that has no assembly part
        /// only searches the calling assembly and the core library, so the class must live
        /// alongside this one. A missing type, a failed construction, or a class that is not an
        /// ICheckObject all end in null.
        /// </summary>
        internal static ICheckObject GetConditionMethod(string _type)
        {
            try
            {
                return Activator.CreateInstance(Type.GetType("AccessCM2007.CheckObject." + _type + "Object")) as ICheckObject;
            }
            catch
            {
                return null;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Registers every source listed in a package and returns how many lines were read.
        /// decryptPassword, when given, opens the package through the Encryption stream;
        /// filePassword opens the zip entries. Both are stored per package path, because every
        /// later extraction reopens the package with them.
        /// </summary>
        public int AddSourceFromPackage(string package, string decryptPassword, string filePassword)
        {
            if (!File.Exists(package))
                throw new FileNotFoundException(package);

            byte[] buffer = null;

            using (FileStream fs = new FileStream(package, FileMode.Open, FileAccess.Read))
            {
                if (string.IsNullOrEmpty(decryptPassword))
                {
                    using (ZipFile pkgFile = ZipFile.Read(fs))
                    {
                        // A package without the index entry is rejected before anything is
                        // registered.
                        if (!pkgFile.ContainsEntry(FILEINFO_NAME))
                            throw new InvalidDataException("채점 정보를 담고있는 파일이 없습니다.");

                        ZipEntry fileEntry = pkgFile[FILEINFO_NAME];
                        buffer = ExtractToBuffer(fileEntry, filePassword);
                    }
                }
                else
                {
                    using (Encryption secure = new Encryption(fs, decryptPassword))
                    {
                        using (ZipFile pkgFile = ZipFile.Read(secure))
                        {
                            if (!pkgFile.ContainsEntry(FILEINFO_NAME))
                                throw new InvalidDataException("채점 정보를 담고있는 파일이 없습니다.");

                            ZipEntry fileEntry = pkgFile[FILEINFO_NAME];
                            buffer = ExtractToBuffer(fileEntry, filePassword);
                        }
                    }
                }
            }

            // The first passwords registered for a package path are kept. Adding the same package
            // again with other passwords still extracts with the first pair.
            if (!m_lstPackage.ContainsKey(package))
                m_lstPackage.Add(package, new PackageInfo(decryptPassword, filePassword));

            // 이제 메모리 데이터에서 하나씩 읽어나가며 리스트에 넣는다.
            MemoryStream ms = new MemoryStream(buffer);
            // Lines are decoded as UTF-8, and each must hold exactly five tab-separated fields. A
            // bad line raises an error wrapped in a general Exception, while the lines before it
            // stay registered.
            StreamReader sr = new StreamReader(ms, Encoding.UTF8);
            int count = 0;

            try
            {
                while (!sr.EndOfStream)
                {
                    string data = sr.ReadLine();
                    // Entries from a package keep their package path, which marks them as packaged
                    // for every later extraction.
                    m_lstSourceInfo.Add(new SourceFileInfo(package, data));
                    count++;
                }
            }
            catch (EndOfStreamException)
            {
                // EOF일 때는 무시
            }
            catch (Exception ex)
            {
                sr.Close();
                ms.Close();
                throw new Exception("데이터를 읽는 중에 오류가 발생했습니다.", ex);
            }
            finally
            {
                sr.Close();
                ms.Close();
            }

            return count;
        }

        /// <summary>
        /// Registers a source read from the file system: Package stays null, so the three paths are
        /// used as given.
        /// </summary>
        public void AddSource(string name, string password, string sourcePath, string checkPath, string examPath)
        {
            m_lstSourceInfo.Add(new SourceFileInfo(name, password, sourcePath, checkPath, examPath));
        }

        /// <summary>
        /// Registers every source listed in the directory's index file and returns how many lines
        /// were read. The three file fields are joined to the directory: "C:\exam" with a line
        /// "Q1&lt;TAB&gt;pw&lt;TAB&gt;q1.accdb&lt;TAB&gt;q1.chk&lt;TAB&gt;q1.zip" registers
        /// C:\exam\q1.accdb, C:\exam\q1.chk and C:\exam\q1.zip. A line with fewer than five fields
        /// fails and is wrapped in a general Exception; extra fields are ignored.
        /// </summary>
        public int AddSourceFromDirectory(string directory)
        {
            if (!Directory.Exists(directory))
                throw new DirectoryNotFoundException(directory);

            // Adds a separator only when the path lacks one, so "C:\exam" and "C:\exam\" give the
            // same paths.
            if (!directory.EndsWith("\\") && !directory.EndsWith("/"))
                directory += "\\";

            string fileinfo = directory + FILEINFO_NAME;
            if(!File.Exists(fileinfo))
                throw new FileNotFoundException(fileinfo);
            
            // 파일 포맷은 TAB으로 구분되어 있다.

            // 파일 이름 TAB 비밀번호 TAB 원본파일 이름 TAB 채점파일 이름 TAB 시험파일 이름

            FileStream fs = new FileStream(fileinfo, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            
            int count = 0;

            try
            {
                while (!sr.EndOfStream)
                {
                    string data = sr.ReadLine();
                    string[] datas = data.Split('\t');
                    m_lstSourceInfo.Add(new SourceFileInfo(datas[0], datas[1], directory + datas[2], directory + datas[3], directory + datas[4]));
                    count++;
                }
            }
            catch(EndOfStreamException)
            {
                // EOF일 때는 그냥 넘어감
            }
            catch (Exception ex)
            {
                sr.Close();
                fs.Close();
                throw new Exception("데이터를 읽는 중에 오류가 발생했습니다.", ex);
            }
            finally
            {
                sr.Close();
                fs.Close();
            }

            return count;
        }

        #region 2. 파일 읽기

        #region 2.1. 원본파일, 시험파일 읽기

        /// <summary>
        /// Writes the answer database of the source at index to filename, either out of its package
        /// or by copying it from disk.
        /// </summary>
        void ExtractSourceFile(int index, string filename)
        {
            SourceFileInfo source = m_lstSourceInfo[index];
            
            if (source.IsInPackage)
            {
                if (!File.Exists(source.Package))
                    throw new FileNotFoundException(string.Format("{0} 패키지 파일을 찾을 수 없습니다.", source.Package));

                // The passwords come from the record made when the package was registered.
                PackageInfo info = m_lstPackage[source.Package];

                using (FileStream fs = new FileStream(source.Package, FileMode.Open, FileAccess.Read))
                {
                    if (string.IsNullOrEmpty(info.decryptPassword))
                    {
                        using (ZipFile pkgFile = ZipFile.Read(fs))
                        {
                            if (!pkgFile.ContainsEntry(source.SourceFilename))
                                throw new FileNotFoundException("묶음 파일 안에 '" + source.SourceFilename + "' 파일이 없습니다.");

                            ZipEntry entry = pkgFile[source.SourceFilename];
                            ExportDataToFile(ExtractToBuffer(entry, info.filePassword), filename);

                        }
                    }
                    else
                    {
                        using (Encryption secure = new Encryption(fs, info.decryptPassword))
                        {
                            using (ZipFile pkgFile = ZipFile.Read(secure))
                            {
                                if (!pkgFile.ContainsEntry(source.SourceFilename))
                                    throw new FileNotFoundException("묶음 파일 안에 '" + source.SourceFilename + "' 파일이 없습니다.");

                                ZipEntry entry = pkgFile[source.SourceFilename];
                                ExportDataToFile(ExtractToBuffer(entry, info.filePassword), filename);

                            }
                        }
                    }
                }
            }
            else
            {
                if (!File.Exists(source.SourceFilename))
                    throw new FileNotFoundException(source.SourceFilename);

                // Copies without overwrite, so an existing file at filename makes this throw;
                // Check passes a freshly randomised name.
                File.Copy(source.SourceFilename, filename);
            }
        }

        #endregion

        #region 2.3. 체크파일 읽기

        /// <summary>
        /// Loads the check definitions of the source at index through the matching CheckData
        /// constructor, either from the package entry's bytes or from the file path.
        /// </summary>
        CheckData CheckDataFromSource(int index)
        {
            SourceFileInfo source = m_lstSourceInfo[index];

            CheckData datas = null;

            if (source.IsInPackage)
            {
                if (!File.Exists(source.Package))
                    throw new FileNotFoundException(string.Format("{0} 패키지 파일을 찾을 수 없습니다.", source.Package));

                PackageInfo info = m_lstPackage[source.Package];

                using (FileStream fs = new FileStream(source.Package, FileMode.Open, FileAccess.Read))
                {
                    if (string.IsNullOrEmpty(info.decryptPassword))
                    {
                        using (ZipFile pkgFile = ZipFile.Read(fs))
                        {
                            if (!pkgFile.ContainsEntry(source.CheckFilename))
                                throw new FileNotFoundException("묶음 파일 안에 '" + source.CheckFilename + "' 파일이 없습니다.");

                            ZipEntry entry = pkgFile[source.CheckFilename];
                            datas = new CheckData(ExtractToBuffer(entry, info.filePassword));
                        }
                    }
                    else
                    {
                        using (Encryption secure = new Encryption(fs, info.decryptPassword))
                        {
                            using (ZipFile pkgFile = ZipFile.Read(secure))
                            {
                                if (!pkgFile.ContainsEntry(source.CheckFilename))
                                    throw new FileNotFoundException("묶음 파일 안에 '" + source.CheckFilename + "' 파일이 없습니다.");

                                ZipEntry entry = pkgFile[source.CheckFilename];
                                datas = new CheckData(ExtractToBuffer(entry, info.filePassword));
                            }
                        }
                    }
                }
            }
            else
            {
                if (!File.Exists(source.CheckFilename))
                    throw new FileNotFoundException(source.CheckFilename);

                datas = new CheckData(source.CheckFilename);
            }

            return datas;
        }
        #endregion

        #region 묶음 함수
        /// <summary>
        /// The buffer is sized from the entry's uncompressed size and wrapped in a fixed-size
        /// MemoryStream, so the whole entry lands in one array. An empty password means a plain
        /// extract.
        /// </summary>
        byte[] ExtractToBuffer(ZipEntry entry, string password)
        {
            byte[] buffer = new byte[entry.UncompressedSize];

            MemoryStream stream = new MemoryStream(buffer, true);
            if (string.IsNullOrEmpty(password))
                entry.Extract(stream);
            else
                entry.ExtractWithPassword(stream, password);
            stream.Close();

            return buffer;
        }

        /// <summary>
        /// Creates or truncates the file and writes the whole array.
        /// </summary>
        void ExportDataToFile(byte[] _data, string _szFilename)
        {
            FileStream file = new FileStream(_szFilename, FileMode.Create, FileAccess.Write);
            file.Write(_data, 0, _data.Length);
            file.Close();
        }

        #endregion

        #endregion

        #region 4. 결과 보기

        #region 이름으로 인덱스 찾기

        /// <summary>
        /// 채점 항목 명으로 리스트에서의 인덱스를 찾는다.
        /// </summary>
        /// <param name="_name"></param>
        /// <returns>채점 항목 인덱스. 찾지 못하면 -1.</returns>
        public int FindIndexByName(string _name)
        {
            // Searches from the end, so when names repeat the most recently registered source
            // wins. Returns -1 when the name is absent.
            for (int _i = m_lstSourceInfo.Count - 1; _i >= 0; --_i)
                if (m_lstSourceInfo[_i].Name == _name)
                    return _i;
            return -1;
        }
        #endregion

        #region 원본파일 열기

        /// <summary>
        /// 원본 파일열기
        /// </summary>
        /// <param name="_index">원본 파일 인덱스</param>
        /// <param name="_dir">복사할 곳</param>
        /// <returns>복사된 파일 이름</returns>
        /// accdb 파일이 없을 때 NULL 또는 빈 문자열 반환
        public string ExportExamToFile(int _index, string _dir)
        {
            // Unpacks the exam zip of the source at _index into _dir, overwriting existing files,
            // and returns the entry name of the first .accdb file relative to _dir. For a packaged
            // source the exam zip is itself an entry of the package; for a source on disk the zip
            // is read directly. With no .accdb entry, a packaged source gives an empty string and
            // a source on disk gives null.
            SourceFileInfo info = m_lstSourceInfo[_index];

            if (info.IsInPackage)
            {
                if (!File.Exists(info.Package))
                    throw new FileNotFoundException(info.Package);

                PackageInfo pkgInfo = m_lstPackage[info.Package];

                using (FileStream fs = new FileStream(info.Package, FileMode.Open, FileAccess.Read))
                {
                    if (string.IsNullOrEmpty(pkgInfo.decryptPassword))
                    {
                        using (ZipFile pkgFile = ZipFile.Read(fs))
                        {
                            if (!pkgFile.ContainsEntry(info.ExamFilename))
                                throw new FileNotFoundException("묶음 파일 안에 '" + info.ExamFilename + "' 파일이 없습니다.");

                            ZipEntry entry = pkgFile[info.ExamFilename];
                            byte[] data = ExtractToBuffer(entry, pkgInfo.filePassword);

                            return ExtractExamToDirectory(data, _dir);
                        }
                    }
                    else
                    {
                        using (Encryption secure = new Encryption(fs, pkgInfo.decryptPassword))
                        {
                            using (ZipFile pkgFile = ZipFile.Read(secure))
                            {
                                if (!pkgFile.ContainsEntry(info.ExamFilename))
                                    throw new FileNotFoundException("묶음 파일 안에 '" + info.ExamFilename + "' 파일이 없습니다.");

                                ZipEntry entry = pkgFile[info.ExamFilename];
                                byte[] data = ExtractToBuffer(entry, pkgInfo.filePassword);

                                return ExtractExamToDirectory(data, _dir);
                            }
                        }
                    }
                }
            }
            else
            {
                if (!File.Exists(info.ExamFilename))
                    throw new FileNotFoundException(info.ExamFilename);

                // Entry names are decoded with the system default code page rather than UTF-8.
                ReadOptions option = new ReadOptions { Encoding = Encoding.Default };
                using (ZipFile extractFile = ZipFile.Read(info.ExamFilename, option))
                {
                    extractFile.ExtractAll(_dir, ExtractExistingFileAction.OverwriteSilently);
                    foreach (string filename in extractFile.EntryFileNames)
                    {
                        // The extension test ignores case, so ".ACCDB" also matches.
                        if (filename.ToLower().EndsWith(".accdb"))
                            return filename;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Reads a zip held in memory, extracts every entry into _dir and returns the first .accdb
        /// entry name, or an empty string.
        /// </summary>
        string ExtractExamToDirectory(byte[] _data, string _dir)
        {
            string result = String.Empty;
            using (MemoryStream memStream = new MemoryStream(_data))
            {
                ReadOptions option = new ReadOptions { Encoding = Encoding.Default };
                ZipFile extractFile = ZipFile.Read(memStream, option);

                extractFile.ExtractAll(_dir, ExtractExistingFileAction.OverwriteSilently);
                foreach (string filename in extractFile.EntryFileNames)
                {

                    if (filename.ToLower().EndsWith(".accdb"))
                    {
                        result = filename;
                        break;
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Access로 파일 열기를 실행한다.
        /// </summary>
        /// <param name="_filepath">경로</param>
        /// <param name="_index">인덱스</param>
        /// <param name="_app">Access 핸들</param>
        /// <returns>Access 창 핸들</returns>
        public int OpenDocument(string _filepath, int _index, out object _app)
        {
            // create an access application type
            Microsoft.Office.Interop.Access.Application accessApp = 
                new Microsoft.Office.Interop.Access.Application();
            // Shows a new Access instance and opens the file with the password of the source at
            // _index; the false argument opens it without exclusive access. The caller receives
            // the application object and its main window handle and is responsible for closing it.
            accessApp.Visible = true;
            accessApp.OpenCurrentDatabase(_filepath, false, m_lstSourceInfo[_index].Password);

            _app = accessApp;
            return accessApp.hWndAccessApp();
        }

        #endregion

        #region 버전 체크

        /// <summary>
        /// Starts Access once to read its version string, rejects anything whose major part is
        /// below 12, quits that instance and returns the full string. For "11.0" the major part is
        /// 11 and InvalidVersionException is thrown; "12.0" is returned as is.
        /// </summary>
        string VersionCheck()
        {
            // 액세스 체크
            try
            {
                // create an access application type
                Microsoft.Office.Interop.Access.Application accessApp =
                    new Microsoft.Office.Interop.Access.Application();
                if (accessApp == null)
                    throw new ProgramNotInstalledException(EXCEPTION_MSG_NO_PROGRAM_INSTALLED);

                string version = accessApp.Version;

                int major = Convert.ToInt32(version.Split('.')[0]);
                if (major < 12)
                    throw new InvalidVersionException(EXCEPTION_MSG_PROGRAM_VERSION_LOW);

                accessApp.Quit(AcQuitOption.acQuitSaveAll);

                return version;
            }
            catch (COMException ex)
            {
                // One specific COM error code means the Access class could not be created and
                // becomes ProgramNotInstalledException. Any other COM error is wrapped in a
                // general exception.
                uint hr = (uint)ex.ErrorCode;
                if (hr == 0x80040154)
                    throw new ProgramNotInstalledException("Microsoft Office Excel 2007 프로그램이 설치되지 않았습니다.");

                throw new Exception("Microsoft Office Excel 2007 프로그램을 초기화 중에 원인을 알 수 없는 오류가 발생했습니다,", ex);
            }
        }

        /// <summary>
        /// Creates an Access instance for grading. COM failures are mapped as in VersionCheck, and
        /// anything else is wrapped.
        /// </summary>
        Microsoft.Office.Interop.Access.Application CreateAccessApplication()
        {
            try
            {
                // create an access application type
                Microsoft.Office.Interop.Access.Application accessApp =
                    new Microsoft.Office.Interop.Access.Application();
                // Forces macros off for files this instance opens programmatically.
                accessApp.AutomationSecurity = MsoAutomationSecurity.msoAutomationSecurityForceDisable;

                return accessApp;
            }
            catch (COMException ex)
            {
                uint hr = (uint)ex.ErrorCode;
                if (hr == 0x80040154)
                    throw new ProgramNotInstalledException("Microsoft Office Access 2007 프로그램이 설치되지 않았습니다.");

                throw new Exception("Microsoft Office Access 2007 프로그램을 초기화 중에 원인을 알 수 없는 오류가 발생했습니다,", ex);
            }
            catch(Exception ex)
            {
                throw new Exception("초기화 중에 원인을 알 수 없는 오류가 발생했습니다.", ex);
            }
        }
        #region 버전별 파일 체크
        /// <summary>
        /// Finds the source whose password opens the file, trying sources from last to first. The
        /// first source that opens it is returned only when the file really requires a password; a
        /// file that opens without one is rejected, as is a file no password opens. Example: with
        /// sources [A "x", B "y"] and a file protected by "x", B fails, A opens it, HasPassword
        /// confirms, and 0 is returned.
        /// </summary>
        int FindReferenceIndex(Microsoft.Office.Interop.Access.Application _app, string _szFilename, ProgressItem item)
        {
            // One progress slot per registered source.
            ProgressItem[] progressItems = new ProgressItem[m_lstSourceInfo.Count];
            for (int i = 0; i < m_lstSourceInfo.Count; i++)
                progressItems[i] = new ProgressItem((i + 1) + "번 정답 파일", item);

            for (int index = m_lstSourceInfo.Count - 1; index >= 0; --index)
            {
                using(progressItems[index].Begin(null))
                {
                    // 데이터베이스에 연결하고
                    if (CanOpen(_szFilename, m_lstSourceInfo[index].Password))
                    {
                        // 연결이 성공하면.
                        // 만일 비밀번호가 지정되어 있다면 반환하고
                        if (HasPassword(_szFilename))
                        {
                            // Stops at the first match, so when two sources share a password the
                            // later one is chosen.
                            return index;
                        }
                        // 없다면 채점 서비스를 제공하지 않는 파일이다.
                        break;
                    }
                }
            }

            // Reached when no password opened the file, or when it opened but needed no password.
            throw new InvalidDataException(ERROR_NOT_AVAILABLE_SERVICE);
        }

        /// <summary>
        /// Opens the file read-only through the ACE OLEDB 12.0 provider with the given password and
        /// closes it again; a successful open returns true. One OleDb error code means the password
        /// was refused and gives false; another means the file is not an Access database; other
        /// OleDb failures are wrapped. A general exception whose message names the provider becomes
        /// NeedToInstallAccdbException.
        /// </summary>
        internal static bool CanOpen(string szFilename, string szPassword)
        {
            string szConn = @"Provider=Microsoft.ACE.OLEDB.12.0;" +
                @"Data Source={0}; Mode={1};" +
                @"Jet OLEDB:Database Password={2};";

            // The file name and password are inserted into the connection string exactly as given.
            szConn = string.Format(szConn, szFilename, "Read", szPassword);
            try
            {
                System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(szConn);
                conn.Open();
                conn.Close();
            }
            catch (System.Data.OleDb.OleDbException ex)
            {
                uint hr = (uint)ex.ErrorCode;
                if (hr == 0x80004005)
                    throw new InvalidDataException(ERROR_NOT_SUPPORTED_FILE);
                if (hr == 0x80040E4D)
                    return false;

                throw new Exception("내부 예외 확인", ex);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Microsoft.ACE.OLEDB.12.0"))
                    throw new NeedToInstallAccdbException();

                throw new Exception("내부 예외 확인", ex.InnerException);
            }
            return true;
        }

        /// <summary>
        /// Opens the file read-only with no password. The error code that CanOpen reads as a
        /// refused password means here that a password is required, and gives true; a successful
        /// open gives false.
        /// </summary>
        internal static bool HasPassword(string szFilename)
        {
            string szConn = @"Provider=Microsoft.ACE.OLEDB.12.0;" +
                @"Data Source={0}; Mode={1};";

            szConn = string.Format(szConn, szFilename, "Read");
            try
            {
                System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(szConn);
                conn.Open();
                conn.Close();
            }
            catch (System.Data.OleDb.OleDbException ex)
            {
                uint hr = (uint)ex.ErrorCode;
                if (hr == 0x80004005)
                    throw new InvalidDataException(ERROR_NOT_SUPPORTED_FILE);
                if (hr == 0x80040E4D)
                    return true;

                // Any other OleDb error is rethrown.
                throw ex;
            }

            return false;
        }
        #endregion

        #region 액세스 매크로

        /// <summary>
        /// True only when VBAWarnings under the version's Security key is 1. A missing key is
        /// created empty and reported as false, which also lets EnableAllMacro open it for writing
        /// afterwards. A missing value is reported as false.
        /// </summary>
        public bool IsMacroAllEnabled()
        {
            string regname = String.Format(SECURITY_REGISTRY_KEY, m_szVersion);

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regname);
            if (key == null)
            {
                key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regname);
                key.Close();

                return false;
            }

            object value = key.GetValue(SECURITY_VALUE);
            if (value == null)
            {
                key.Close();
                return false;
            }

            uint dwValue = Convert.ToUInt32(value);
            key.Close();

            return (dwValue == 1);
        }

        /// <summary>
        /// Saves the current VBAWarnings value into m_dwSecurityRecovery, writes 1 as a DWORD and
        /// records the change. OpenSubKey does not create the key, so this relies on
        /// IsMacroAllEnabled having created it first, as the constructors do.
        /// </summary>
        public void EnableAllMacro()
        {
            // 폴더 경로
            // HKEY_CURRENT_USER\Software\Microsoft\Office\MSACCESS_VER\Access\Security
            // 필요한 데이터는 여기서 VBAWarnings 가 있는데 이것만 1로 바꾸어주면 된다

            string regname = String.Format(SECURITY_REGISTRY_KEY, m_szVersion);

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regname, true);
            // A missing value is saved as 0, which RecoverMacroSecurity later turns into deleting
            // the value.
            object value = key.GetValue(SECURITY_VALUE);
            if (value == null)
                m_dwSecurityRecovery = 0;
            else
                m_dwSecurityRecovery = Convert.ToUInt32(value);

            key.SetValue(SECURITY_VALUE, 1, Microsoft.Win32.RegistryValueKind.DWord);
            key.Close();

            m_didChangeSecurity = true;
        }

        /// <summary>
        /// Puts back what EnableAllMacro saved: a saved 0 deletes VBAWarnings, and any other value
        /// is written back as a DWORD. Does nothing when no change was made, so Dispose and the
        /// finalizer can both call it.
        /// </summary>
        public void RecoverMacroSecurity()
        {
            if (!m_didChangeSecurity)
                return;

            string regname = String.Format(SECURITY_REGISTRY_KEY, m_szVersion);

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regname, true);

            if (m_dwSecurityRecovery == 0)
                key.DeleteValue(SECURITY_VALUE);
            else
                key.SetValue(SECURITY_VALUE, m_dwSecurityRecovery, Microsoft.Win32.RegistryValueKind.DWord);

            key.Close();

            m_didChangeSecurity = false;
        }
        #endregion

        /// <summary>
        /// Opens the file in a visible Access instance using the password of the matching source;
        /// FindReferenceIndex throws when no source matches.
        /// </summary>
        public void OpenFile(string filename)
        {
            Microsoft.Office.Interop.Access.Application app = CreateAccessApplication();
            int index = FindReferenceIndex(app, filename, null);
            SourceFileInfo info = m_lstSourceInfo[index];
            app.Visible = true;
            app.OpenCurrentDatabase(filename, false, info.Password);

            // GetIUnknownForObject already adds one reference and AddRef adds a second. Neither is
            // released here, so the Access instance outlives this method's wrapper.
            IntPtr unknown = Marshal.GetIUnknownForObject(app);
            Marshal.AddRef(unknown);
        }
        #endregion

        #region 문서 속성 읽기

        #region 0. 값 처리

        /// <summary>
        /// Converts a COM value to text, turning null and DBNull into "지정 안함".
        /// </summary>
        internal static string GetInteropValue(dynamic value)
        {
            if (value == null)
                return "지정 안함";

            if (value.GetType() == typeof(DBNull))
                return "지정 안함";

            return Convert.ToString(value);
        }

        /// <summary>
        /// Returns the named property's value, or null on any failure, so a missing property and a
        /// null value look the same to callers.
        /// </summary>
        internal static dynamic GetPropertyValue(dynamic obj, string propertyName)
        {
            try
            {
                return obj.Properties[propertyName].Value;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the property is missing or its value is null, because ToString on null
        /// throws and is caught.
        /// </summary>
        internal static string GetPropertyString(dynamic obj, string propertyName)
        {
            try
            {
                return obj.Properties[propertyName].Value.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns "예" for true and "아니오" for false; a value that does not cast to bool gives null.
        /// </summary>
        internal static string GetPropertyBoolString(dynamic obj, string propertyName)
        {
            try
            {
                bool result = (bool)obj.Properties[propertyName].Value;
                return (result) ? "예" : "아니오";
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a width in twips to centimetres with three decimals, using 2.54 cm per 1440
        /// twips. For 567: 1.000125, minus 0.0005 gives 0.999625, which rounds to "1cm".
        /// Subtracting half a unit of the last decimal before rounding pushes values down, so
        /// 0.9996 becomes 0.9991 and then 0.999 rather than 1. A single value may end in "트윕"; a
        /// semicolon list is converted element by element. Any value that fails to parse makes the
        /// whole result null.
        /// </summary>
        internal static string GetPropertyWidth(dynamic obj, string propertyName)
        {
            try
            {
                string str = obj.Properties[propertyName].Value.ToString();

                string[] values = str.Split(';');

                // One value: either "567트윕" with its two-character suffix cut off, or a bare
                // number.
                if (values.Length == 1)
                {
                    if (str.EndsWith("트윕"))
                    {
                        int trans = Convert.ToInt32(str.Substring(0, str.Length - 2));
	                    return Math.Round(trans * (2.54 / 1440.0) - 0.0005, 3) + "cm";
                    }
                    else
                    {
                        int length = Convert.ToInt32(str);
                        return Math.Round(length * (2.54 / 1440.0) - 0.0005, 3) + "cm";
                    }
                }
                else
                {
                    // Several values: each must be a bare number, and the trailing semicolon is
                    // removed after the loop, so "567;567" gives "1cm;1cm".
                    string result = String.Empty;
                    foreach (string trans in values)
                    {
                        int length = Convert.ToInt32(trans);
                        result += Math.Round(length * (2.54 / 1440.0) - 0.0005, 3) + "cm;";
                    }
                    result = result.Substring(0, result.Length - 1);
                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The same conversion for an integer with a chosen number of decimals, where the offset is
        /// half a unit of the last kept decimal. For 567 with _round 2: 1.000125 - 0.005 =
        /// 0.995125, which rounds to "1cm".
        /// </summary>
        internal static string GetWidth(int _value, int _round)
        {
            return Math.Round(_value * (2.54 / 1440.0) - 0.5 * Math.Pow(10, -_round), _round) + "cm";
        }

        internal static string GetValueBoolString(bool value)
        {
            return (value) ? "예" : "아니오";
        }

        /// <summary>
        /// 문서 속성 중 색상 처리 함수
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        internal static string GetPropertyColorString(dynamic obj, string propertyName)
        {
            // Access keeps red in the low byte and blue in the third, so the bytes are swapped
            // into #RRGGBB: a stored 0x0000FF becomes "#FF0000". A value that is not numeric gives
            // null.
            try
            {
                uint hexColor = (uint)obj.Properties[propertyName].Value;

                uint b = (hexColor & 0xFF0000) >> 16;
                uint g = (hexColor & 0x00FF00) >> 8;
                uint r = (hexColor & 0x0000FF);

                return String.Format("#{0:X02}{1:X02}{2:X02}", r, g, b);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Formats the value as six hex digits without any byte swap, so 0x0000FF stays "#0000FF".
        /// </summary>
        internal static string GetValueColorString(int value)
        {
            return String.Format("#{0:X06}", value);
        }

        /// <summary>
        /// Uses the property value as an index into args, so value 1 with ("A", "B") gives "B". An
        /// index past the end returns the raw value text, such as "5"; a non-numeric or negative
        /// value gives null.
        /// </summary>
        internal static string GetPropertyList(dynamic obj, string propertyName, params string[] args)
        {
            try
            {
                object val = obj.Properties[propertyName].Value;
                if (val == null)
                    return null;

                int valIndex = Convert.ToInt32(val.ToString());
                if (valIndex < args.Length)
                    return args[valIndex];

                return val.ToString();

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// There is no range check, so an index outside args throws IndexOutOfRangeException.
        /// </summary>
        internal static string GetValueFromList(int index, params string[] args)
        {
            return args[index];
        }

        /// <summary>
        /// Maps the property's text through the given pairs with an exact, case-sensitive match;
        /// with ControlTypes, "109" gives "텍스트 상자". Unmatched text is returned as is, and a missing
        /// or null value gives null.
        /// </summary>
        internal static string GetPropertySwitch(dynamic obj, string propertyName, params KeyValuePair<string, string>[] args)
        {
            try
            {
                object val = obj.Properties[propertyName].Value;
                if (val == null)
                    return null;

                string str = val.ToString();

                foreach (KeyValuePair<string, string> kv in args)
                    if (kv.Key == str)
                        return kv.Value;

                return str;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encodes an event property as the string that RunEvent and IsNotEventProcedure dispatch
        /// on. An embedded macro becomes "!" followed by the text of the EmMacro property, and
        /// "[Event Procedure]" becomes objproc_objfunc, so "Command1" and "Click" give
        /// "Command1_Click". An expression starting with "=" is kept, and any other non-empty name
        /// gets "$" for a macro object. An empty value is returned unchanged, while a missing
        /// property or null value gives null.
        /// </summary>
        internal static string GetPropertyEvent(dynamic obj, string eventName, string objproc, string objfunc)
        {
            try
            {
                string evt = obj.Properties[eventName].Value as string;
                switch (evt)
                {
                    case "[포함된 매크로]":
                        return ("!" + obj.Properties[eventName + "EmMacro"].Value) as string;
                    case "[Event Procedure]":
                        return objproc + "_" + objfunc;
                    default:
                        if (evt.StartsWith("="))
                            return evt;
                        return (!string.IsNullOrEmpty(evt)) ? "$" + evt : evt;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static byte[] GetPropertyByteArray(dynamic obj, string prop)
        {
            try
            {
                return obj.Properties[prop].Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Palette names keyed by Access color value, built once per process by
        /// InitializeColorStrings and read by GetColorString.
        /// </summary>
        static Dictionary<uint, string> ColorList = null;
        /// <summary>
        /// Returns at once when the table exists, so each constructor can call it without adding
        /// duplicate keys.
        /// </summary>
        internal static void InitializeColorStrings()
        {
            // 이 static 함수는 AccessCM 클래스가 생성될 때 호출해서 넣어준다.
            if (ColorList != null)
                return;

            // Keys come from GetColorValue, so they share Access's byte order. All twelve are
            // distinct, which Add requires.
            ColorList = new Dictionary<uint, string>();

            ColorList.Add(GetColorValue(0, 0, 0), "검정");
            ColorList.Add(GetColorValue(255, 255, 255), "흰색");
            ColorList.Add(GetColorValue(192, 0, 0), "진한 빨강");
            ColorList.Add(GetColorValue(255, 0, 0), "빨강");
            ColorList.Add(GetColorValue(255, 192, 0), "주황");
            ColorList.Add(GetColorValue(255, 255, 0), "노랑");
            ColorList.Add(GetColorValue(146, 208, 80), "연한 녹색");
            ColorList.Add(GetColorValue(0, 176, 80), "녹색");
            ColorList.Add(GetColorValue(0, 176, 240), "연한 파랑");
            ColorList.Add(GetColorValue(0, 112, 192), "파랑");
            ColorList.Add(GetColorValue(0, 32, 96), "진한 파랑");
            ColorList.Add(GetColorValue(112, 48, 160), "자주");
        }

        /// <summary>
        /// Names a color value: DBNull gives "자동", a palette value gives its name, and anything
        /// else is split from Access's byte order into "RGB(r, g, b)". For example, 0x0000C0 is the
        /// key built from (192, 0, 0) and gives "진한 빨강", while 0x102030 gives "RGB(48, 32, 16)".
        /// </summary>
        internal static string GetColorString(dynamic color)
        {
            // Color값으로부터 색상을 얻어나낸다.

            // HTML Style과 색상을 동일하게 표현하려면 BGR 순서임.
            // 9967F6 -> F67699

            if (color.GetType() == typeof(DBNull))
                return "자동";

            uint colorValue = (uint)color;
            if (ColorList.ContainsKey(colorValue))
                return ColorList[colorValue];

            uint b = (colorValue >> 16) & 0xFF;
            uint g = (colorValue >> 8) & 0xFF;
            uint r = (colorValue) & 0xFF;

            return String.Format("RGB({0}, {1}, {2})", r, g, b);
        }

        /// <summary>
        /// Packs the bytes with red lowest and blue highest, so (255, 192, 0) gives 0x00C0FF.
        /// </summary>
        internal static uint GetColorValue(byte r, byte g, byte b)
        {
            return Convert.ToUInt32((b << 16) | (g << 8) | r);
        }
        #endregion

        #region 문서 매크로 실행

        /// <summary>
        /// Formula에 function에 주어진 모든 문자열이 포함된다면 True
        /// 그렇지 않다면 False, unusedFunc에 사용되지 않은 수식이 들어있다.
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="function"></param>
        /// <param name="unusedFunc">사용되지 않은 수식</param>
        /// <returns></returns>
        internal static bool IsUsedFunctionInFormula(string formula, string function, out string unusedFunc)
        {
            // Every comma-separated function name must appear somewhere in the formula, compared
            // case-insensitively as plain substrings with no trimming. For "=Sum([a])+Avg([b])"
            // and "SUM,COUNT", COUNT is missing, so the result is false with unusedFunc "COUNT".
            // Because this is a substring test, "SUM" is also satisfied by "DSUM", and a space
            // after a comma becomes part of the name.
            string[] funcs = function.ToUpper().Split(',');
            string oFunc = formula.ToUpper();

            foreach (string func in funcs)
                if (!oFunc.Contains(func))
                {
                    unusedFunc = func;
                    return false;
                }

            unusedFunc = string.Empty;
            return true;
        }
        #endregion

        #region 정보 처리

        #region 개체 서식 처리

        #region Font 처리

        /// <summary>
        /// Font 속성에 대한 값을 문자열화 해서 보여준다.
        /// </summary>
        /// <param name="font">font 변수</param>
        /// <returns>표시할 문자열</returns>
        internal static string GetShapeFontProperty(Microsoft.Office.Core.Font2 font)
        {
            // Builds a comma-separated description: weight and slant first, then underline,
            // strike, superscript and subscript, and finally the font color named by
            // GetColorString. Bold with a single underline in red gives "굵게, 밑줄(실선), 빨강". A mixed
            // or undefined bold or italic state counts as "보통".
            string result = String.Empty;
            // 굵은 기울임꼴 등
            if (font.Bold == Microsoft.Office.Core.MsoTriState.msoTrue
                && font.Italic == Microsoft.Office.Core.MsoTriState.msoTrue)
                result = "굵은 기울임꼴";
            else if (font.Bold == Microsoft.Office.Core.MsoTriState.msoTrue
                && font.Italic == Microsoft.Office.Core.MsoTriState.msoFalse)
                result = "굵게";
            else if (font.Bold == Microsoft.Office.Core.MsoTriState.msoFalse
                && font.Italic == Microsoft.Office.Core.MsoTriState.msoTrue)
                result = "기울임꼴";
            else
                result = "보통";

            // 밑줄 형태
            switch (font.UnderlineStyle)
            {
                // The result already holds the weight text here, so each matching underline style
                // is appended after a comma; styles not listed add nothing.
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineSingleLine:        // 밑줄
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(실선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDoubleLine:        // 밑줄(이중)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(이중 실선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineHeavyLine:         // 밑줄(굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 실선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDottedLine:        // 밑줄(점선)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(점선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDottedHeavyLine:   // 밑줄(점선-굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 점선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDashLine:          // 밑줄(파선)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(파선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDashHeavyLine:     // 밑줄(파선-굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 파선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDashLongLine:      // 밑줄(긴 파선)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(긴 파선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDashLongHeavyLine: // 밑줄(긴 파선-굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 긴 파선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDotDashLine:       // 밑줄(일점 쇄선)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(일점 쇄선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDotDashHeavyLine:  // 밑줄(일점 쇄선-굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 일점 쇄선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDotDotDashLine:    // 밑줄(이점 쇄선)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(이점 쇄선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineDotDotDashHeavyLine:// 밑줄(이점 쇄선-굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 이점 쇄선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineWavyLine:          // 밑줄(물결)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(물결선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineWavyHeavyLine:     // 밑줄(물결-굵게)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(굵은 물결선)";
                    break;
                case Microsoft.Office.Core.MsoTextUnderlineType.msoUnderlineWavyDoubleLine:    // 밑줄(물결-이중)
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 밑줄(이중 물결선)";
                    break;
            }

            // 취소선 등
            switch (font.Strike)
            {
                case Microsoft.Office.Core.MsoTextStrike.msoSingleStrike:          // 취소선
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 취소선";
                    break;
                case Microsoft.Office.Core.MsoTextStrike.msoDoubleStrike:
                    result += String.IsNullOrEmpty(result) ? String.Empty : ", 이중 취소선";
                    break;
            }
            // Superscript and subscript are tested independently, so both can appear.
            if (font.Superscript == Microsoft.Office.Core.MsoTriState.msoTrue)
                result += String.IsNullOrEmpty(result) ? String.Empty : ", 위 첨자";
            if (font.Subscript == Microsoft.Office.Core.MsoTriState.msoTrue)
                result += String.IsNullOrEmpty(result) ? String.Empty : ", 아래 첨자";

            // 색 추가
            result += String.IsNullOrEmpty(result) ? String.Empty : ", " + GetColorString(font.Fill.ForeColor.RGB);

            if (String.IsNullOrEmpty(result))
                result = "지정 안함";

            return result;
        }
        #endregion
        #region 네온 처리
        /// <summary>
        /// Describes a glow. A radius that reads as int.MinValue means no glow; otherwise the text
        /// gives the color name, the radius in points and the transparency as a truncated
        /// percentage, so 0.5 shows as 50%.
        /// </summary>
        internal static string GetShapeNeonProperty(Microsoft.Office.Core.GlowFormat glow)
        {
            if ((int)glow.Radius == int.MinValue)
                return "네온 없음";

            string result = GetColorString(glow.Color.RGB) +
                ", 크기: " + glow.Radius + " pt, 투명도: " + (int)(glow.Transparency * 100) + "%";
            return result;
        }
        #endregion
        #region 부드러운 가장자리 처리
        internal static string GetShapeSoftEdgeProperty(Microsoft.Office.Core.SoftEdgeFormat edge)
        {
            // Maps the preset soft edge type to its label; none, mixed and unknown values all read
            // as no soft edge.
            switch (edge.Type)
            {
                case MsoSoftEdgeType.msoSoftEdgeTypeNone:
                    return "부드러운 가장자리 없음";
                case MsoSoftEdgeType.msoSoftEdgeType1:
                    return "1 포인트";
                case MsoSoftEdgeType.msoSoftEdgeType2:
                    return "2.5 포인트";
                case MsoSoftEdgeType.msoSoftEdgeType3:
                    return "5 포인트";
                case MsoSoftEdgeType.msoSoftEdgeType4:
                    return "10 포인트";
                case MsoSoftEdgeType.msoSoftEdgeType5:
                    return "25 포인트";
                case MsoSoftEdgeType.msoSoftEdgeType6:
                    return "50 포인트";
                default:
                    return "부드러운 가장자리 없음";
            }
        }

        #endregion

        #region 질감 처리
        internal static string GetPresetTextureName(MsoPresetTexture texture)
        {
            // Maps the preset texture to its Korean name; values not listed give "알 수 없는 질감".
            switch (texture)
            {
                case MsoPresetTexture.msoTexturePapyrus:
                    return "파피루스";
                case MsoPresetTexture.msoTextureCanvas:
                    return "캔버스";
                case MsoPresetTexture.msoTextureDenim:
                    return "데님";
                case MsoPresetTexture.msoTextureWovenMat:
                    return "돗자리";
                case MsoPresetTexture.msoTextureWaterDroplets:
                    return "작은 물방울";
                case MsoPresetTexture.msoTexturePaperBag:
                    return "종이 가방";
                case MsoPresetTexture.msoTextureFishFossil:
                    return "물고기 화석";
                case MsoPresetTexture.msoTextureSand:
                    return "모래";
                case MsoPresetTexture.msoTextureGreenMarble:
                    return "녹색 대리석";
                case MsoPresetTexture.msoTextureWhiteMarble:
                    return "흰색 대리석";
                case MsoPresetTexture.msoTextureBrownMarble:
                    return "밤색 대리석";
                case MsoPresetTexture.msoTextureGranite:
                    return "화강암";
                case MsoPresetTexture.msoTextureNewsprint:
                    return "신문 용지";
                case MsoPresetTexture.msoTextureRecycledPaper:
                    return "재생지";
                case MsoPresetTexture.msoTextureParchment:
                    return "양피지";
                case MsoPresetTexture.msoTextureStationery:
                    return "편지지";
                case MsoPresetTexture.msoTextureBlueTissuePaper:
                    return "파란 박엽지";
                case MsoPresetTexture.msoTexturePinkTissuePaper:
                    return "분홍 박엽지";
                case MsoPresetTexture.msoTexturePurpleMesh:
                    return "자주 편물";
                case MsoPresetTexture.msoTextureBouquet:
                    return "꽃다발";
                case MsoPresetTexture.msoTextureCork:
                    return "코르크";
                case MsoPresetTexture.msoTextureWalnut:
                    return "월넛";
                case MsoPresetTexture.msoTextureOak:
                    return "오크";
                case MsoPresetTexture.msoTextureMediumWood:
                    return "일반 목재";
                default:
                    return "알 수 없는 질감";
            }
        }
        #endregion

        #region 패턴 처리
        internal static string GetPatternName(Microsoft.Office.Core.MsoPatternType type)
        {
            // Maps the fill pattern type to its Korean name; values not listed give "알 수 없는 패턴".
            switch (type)
            {
                case Microsoft.Office.Core.MsoPatternType.msoPattern5Percent:
                    return "5%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern10Percent:
                    return "10%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern20Percent:
                    return "20%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern25Percent:
                    return "25%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern30Percent:
                    return "30%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern40Percent:
                    return "40%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern50Percent:
                    return "50%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern60Percent:
                    return "60%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern70Percent:
                    return "70%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern75Percent:
                    return "75%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern80Percent:
                    return "80%";
                case Microsoft.Office.Core.MsoPatternType.msoPattern90Percent:
                    return "90%";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLightDownwardDiagonal:
                    return "밝은 하향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLightUpwardDiagonal:
                    return "밝은 상향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDarkDownwardDiagonal:
                    return "어두운 하향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDarkUpwardDiagonal:
                    return "어두운 상향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternWideDownwardDiagonal:
                    return "넓은 하향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternWideUpwardDiagonal:
                    return "넓은 상향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLightVertical:
                    return "밝은 수직선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLightHorizontal:
                    return "밝은 수평선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternNarrowVertical:
                    return "좁은 수직선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternNarrowHorizontal:
                    return "좁은 수평선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDarkVertical:
                    return "어두운 수직선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDarkHorizontal:
                    return "어두운 수평선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDashedDownwardDiagonal:
                    return "수평 하향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDashedUpwardDiagonal:
                    return "수평 상향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDashedHorizontal:
                    return "점선 수평선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDashedVertical:
                    return "점선 수직선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternSmallConfetti:
                    return "작은 색종이";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLargeConfetti:
                    return "큰 색종이";
                case Microsoft.Office.Core.MsoPatternType.msoPatternZigZag:
                    return "지그재그";
                case Microsoft.Office.Core.MsoPatternType.msoPatternWave:
                    return "물결선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDiagonalBrick:
                    return "벽돌 사선무늬";
                case Microsoft.Office.Core.MsoPatternType.msoPatternHorizontalBrick:
                    return "수평 벽돌무늬";
                case Microsoft.Office.Core.MsoPatternType.msoPatternWeave:
                    return "평직";
                case Microsoft.Office.Core.MsoPatternType.msoPatternPlaid:
                    return "격자 무늬";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDivot:
                    return "양방향 사선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDottedGrid:
                    return "점선 눈금";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDottedDiamond:
                    return "점선 다이아몬드";
                case Microsoft.Office.Core.MsoPatternType.msoPatternShingle:
                    return "지붕 널";
                case Microsoft.Office.Core.MsoPatternType.msoPatternTrellis:
                    return "격자 울타리";
                case Microsoft.Office.Core.MsoPatternType.msoPatternSphere:
                    return "타원 무늬";
                case Microsoft.Office.Core.MsoPatternType.msoPatternSmallGrid:
                    return "좁은 눈금";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLargeGrid:
                    return "넓은 눈금";
                case Microsoft.Office.Core.MsoPatternType.msoPatternSmallCheckerBoard:
                    return "좁은 체크 보드";
                case Microsoft.Office.Core.MsoPatternType.msoPatternLargeCheckerBoard:
                    return "넓은 체크 보드";
                case Microsoft.Office.Core.MsoPatternType.msoPatternOutlinedDiamond:
                    return "체크 무늬";
                case Microsoft.Office.Core.MsoPatternType.msoPatternSolidDiamond:
                    return "큰 다이아몬드";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDiagonalCross:
                    return "대각선 십자가";
                case Microsoft.Office.Core.MsoPatternType.msoPatternCross:
                    return "십자가";
                case Microsoft.Office.Core.MsoPatternType.msoPatternDownwardDiagonal:
                    return "하향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternUpwardDiagonal:
                    return "상향 대각선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternHorizontal:
                    return "수평선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternVertical:
                    return "수직선";
                case Microsoft.Office.Core.MsoPatternType.msoPatternMixed:
                    return "혼합 패턴";
                default:
                    return "알 수 없는 패턴";
            }
        }
        #endregion

        #region 선 모양 처리
        /// <summary>
        /// Describes an arrowhead as a style name plus a size from 1 to 9: the width gives 1, 2 or
        /// 3, and the length adds 0, 3 or 6. A triangle arrow with medium width and long length
        /// gives 2 + 6 = 8, so "화살표 크기 8". No arrowhead, or any mixed value, returns null.
        /// </summary>
        internal static string GetLineArrowFormat(Microsoft.Office.Core.MsoArrowheadStyle style, Microsoft.Office.Core.MsoArrowheadWidth width, Microsoft.Office.Core.MsoArrowheadLength length)
        {
            string result = string.Empty;
            switch (style)
            {
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone:
                    return null;
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadTriangle:
                    result = "화살표";
                    break;
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadOpen:
                    result = "열린 화살표";
                    break;
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadStealth:
                    result = "날카로운 화살표";
                    break;
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadDiamond:
                    result = "다이아몬드 화살표";
                    break;
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadOval:
                    result = "타원 화살표";
                    break;
                case Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadStyleMixed:
                    return null;
            }

            int size = 0;
            switch (width)
            {
                case Microsoft.Office.Core.MsoArrowheadWidth.msoArrowheadNarrow:
                    size = 1;
                    break;
                case Microsoft.Office.Core.MsoArrowheadWidth.msoArrowheadWidthMedium:
                    size = 2;
                    break;
                case Microsoft.Office.Core.MsoArrowheadWidth.msoArrowheadWide:
                    size = 3;
                    break;
                case Microsoft.Office.Core.MsoArrowheadWidth.msoArrowheadWidthMixed:
                    return null;
            }

            switch (length)
            {
                case Microsoft.Office.Core.MsoArrowheadLength.msoArrowheadShort:
                    size += 0;
                    break;
                case Microsoft.Office.Core.MsoArrowheadLength.msoArrowheadLengthMedium:
                    size += 3;
                    break;
                case Microsoft.Office.Core.MsoArrowheadLength.msoArrowheadLong:
                    size += 6;
                    break;
                case Microsoft.Office.Core.MsoArrowheadLength.msoArrowheadLengthMixed:
                    return null;

            }

            result += " 크기 " + size;
            return result;
        }
        #endregion

        #endregion

        #region 문자열 처리

        /// <summary>
        /// Puts the file name in square brackets after its folder, so C:\data\book.accdb gives
        /// C:\data\[book.accdb].
        /// </summary>
        internal static string FilePathToReference(string fullpath)
        {
            string filename = Path.GetFileName(fullpath);
            string path = Path.GetDirectoryName(fullpath);
            return path + "\\[" + filename + "]";
        }

        /// <summary>
        /// Converts a semicolon list of twips, each optionally ending in "트윕", to centimetres by
        /// dividing by 567 and rounding to round decimals; "1134트윕;567" gives "2cm;1cm". Unlike
        /// GetPropertyWidth there is no catch, so a value that does not parse throws to the caller.
        /// </summary>
        internal static string ChangeUnitTocm(string text, int round)
        {
            string[] values = text.Split(';');
            StringBuilder builder = new StringBuilder();

            foreach (string value in values)
            {
                int trans = 0;
                if (value.EndsWith("트윕"))
                    trans = Convert.ToInt32(value.Substring(0, value.Length - 2));
                else
                    trans = Convert.ToInt32(value);
                builder.AppendFormat("{0}cm;", Math.Round(trans / 567.0, round));
            }

            builder.Remove(builder.Length - 1, 1);

            return builder.ToString();
        }
        #endregion

        #region 기타

        /// <summary>
        /// 개체의 속성을 파일로 저장한다.
        /// </summary>
        /// <param name="filename">속성값을 저장할 파일</param>
        /// <param name="obj">속성이 저장된 변수</param>
        internal static void ExportProperties(string filename, dynamic obj)
        {
            // Writes one "Name: Value" line per property, skipping properties whose value cannot
            // be read; an existing file is replaced.
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter writer = new StreamWriter(fs);
            
            foreach (dynamic property in obj.Properties)
            {
                try
                {
                    writer.WriteLine(property.Name + ": " + property.Value);
                }
                catch (Exception)
                {
                }
            }

            writer.Close();
        }

        /// <summary>
        /// Replaces the file with a single line holding message.
        /// </summary>
        internal static void ExportMessage(string filename, string message)
        {
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter writer = new StreamWriter(fs);
            writer.WriteLine(message);
            writer.Close();
        }

        /// <summary>
        /// Runs an event string made by GetPropertyEvent and returns true when it reported an
        /// error, with the text in error. "=" evaluates the expression, and a COM failure there
        /// counts as an error. "!" runs an embedded macro, "$" runs a macro object, and any other
        /// text is called as a procedure in module. Any other exception, including one from an
        /// empty string, becomes InvalidCheckDataException.
        /// </summary>
        internal static bool RunEvent(Microsoft.Office.Interop.Access.Application app, Module module, string controlEvent, out string error)
        {
            try
            {
                switch(controlEvent[0])
                {
                    case '=':
	                    try
	                    {
	                        app.Eval(controlEvent).ToString();
	                    }
	                    catch (COMException ex)
	                    {
	                        error = ex.Message;
	                        return true;        // 컴파일 에러가 발생했다면 true
	                    }
	                    break;
                    case '!':
	                    // Substring drops the one-character prefix, here and for '$'.
	                    return RunEmbededMacro(app, controlEvent.Substring(1, controlEvent.Length - 1), out error);
                    case '$':
                        return RunMacro(app, controlEvent.Substring(1, controlEvent.Length - 1), out error);
                    default:
	                    return RunEventProcedureInModule(app, module, controlEvent, out error, false);
                }

                error = String.Empty;
                return false;
            }
            catch (Exception ex)
            {
                throw new InvalidCheckDataException(string.Format("이벤트를 실행하는 중에 오류가 발생했습니다.\r\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// True for an empty string and for the "=", "!" and "$" prefixes. False only for plain
        /// procedure names, which RunEvent sends to the module.
        /// </summary>
        internal static bool IsNotEventProcedure(string _event)
        {
            // 첫번째 글자로 분별 할 수 있다.
            // Prefix에 =: 비교에 사용한 수식 실행 동작
            // Prefix에 !: 포함된 매크로 실행 동작
            // Prefix에 $: 매크로 개체 실행 동작
            // 그 외: 이벤트 프로시저

            if( string.IsNullOrEmpty(_event) ||
                _event[0] == '=' || _event[0] == '!')
                return true;

            if (_event[0] == '$')
                return true;

            return false;
        }

        /// <summary>
        /// Clears popups and open objects before the next check. Every message box that
        /// CMEXT.FindMessageBoxes reports is closed first. Form and report names are then collected
        /// before any is closed, since closing while enumerating app.Forms or app.Reports would
        /// change the collection. Objects are closed without saving, and each phase has its own
        /// try, so a failure stops only that phase.
        /// </summary>
        internal static void CloseAll(Microsoft.Office.Interop.Access.Application app)
        {
            List<string> forms = new List<string>();
            List<string> reports = new List<string>();

            IMessageBox[] mBox = CMEXT.FindMessageBoxes();
            if (mBox != null)
            {
                foreach (IMessageBox box in mBox)
                    box.Close();
            }

            try
            {
                foreach (Microsoft.Office.Interop.Access.Form form in app.Forms)
                    forms.Add(form.Name);
            }
            catch { }
            try
            {
                foreach (Microsoft.Office.Interop.Access.Report report in app.Reports)
                    reports.Add(report.Name);
            }
            catch { }

            try
            {
                foreach (string formName in forms)
                    app.DoCmd.Close(Microsoft.Office.Interop.Access.AcObjectType.acForm, formName, AcCloseSave.acSaveNo);
            }
            catch { }
            try
            {
                foreach (string reportName in reports)
                    app.DoCmd.Close(Microsoft.Office.Interop.Access.AcObjectType.acReport, reportName, AcCloseSave.acSaveNo);
            }
            catch { }
            
        }
        #region 이벤트 실행

        /// <summary>
        /// Carries the application and procedure name to the worker thread, and brings back the
        /// procedure's return value or an exception message.
        /// </summary>
        class ProcedureParam
        {
            public string Argument { get; set; }
            public string Result { get; set; }
            public Microsoft.Office.Interop.Access.Application Application { get; set; }

            public ProcedureParam(Microsoft.Office.Interop.Access.Application app, string argument)
            {
                Application = app;
                Argument = argument;
            }
        }

        /// <summary>
        /// Runs a procedure through Application.Run on a worker thread and removes the injected
        /// component comp afterwards. With isWait it joins the worker and returns its result.
        /// Otherwise it waits 250 ms and inspects the windows: message boxes captioned like the VBA
        /// editor are read and closed and their text is returned, a save prompt is dismissed, and
        /// the Access window is hidden. When nothing turns up, it returns the worker's result as
        /// far as it has been set.
        /// </summary>
        internal static string RunProcedureOnThread(Microsoft.Office.Interop.Access.Application app, VBComponent comp, string function, bool isWait)
        {
            ProcedureParam param = new ProcedureParam(app, function);
            ParameterizedThreadStart paraThread = new ParameterizedThreadStart(RunProcedureThreadMain);
            Thread thread = new Thread(paraThread);

            try
            {
                // Moves focus to the first open form and its active control; with no open form
                // this throws and is ignored.
                Microsoft.Office.Interop.Access.Form form = app.Forms[0];
                form.SetFocus();
                app.Screen.ActiveControl.SetFocus();
            }
            catch(Exception)
            { }

            thread.Start(param);

            // Joining waits until the procedure returns, including any time it spends showing a
            // dialog.
            if (isWait)
                thread.Join();
            else
            {
                // 메시지 확인
                Thread.Sleep(250);
                // If the VBA editor window is visible after the wait, its message boxes are read
                // and closed, and then the editor window itself is closed.
                if (app.VBE.MainWindow.Visible == true)
                {
                    // 이 쓰레드를 죽이기 전에 프로그램 메시지 박스가 있다면 모두 listing
                    string message = String.Empty;

                    // Finds the editor's top-level window by its caption; without one, null is
                    // returned.
                    Window[] windows = Window.FindWindow(null, new string[] { app.VBE.MainWindow.Caption });
                    if (windows.Length == 0)
                        return null;

                    Window mainWindow = windows[0];
                    
                    IMessageBox[] boxes = CMEXT.FindMessageBoxesByCaption(app.VBE.MainWindow.Caption);
                    if (boxes != null)
                    {
                        foreach (IMessageBox box in boxes)
                        {
                            message += box.Message + "\r\n";
                            box.Close();
                        }
                    }
                    Thread.Sleep(100);
                    mainWindow.Close();


                    // 파일저장 Dialog가 나타날 것은 각오하고 이것을 죽이면 이 쪽으로 옴.
                    IInputBox prompt = null;
                    DateTime now = DateTime.Now;
                    // Polls every 10 ms for an input box, cancels the first one found and removes
                    // comp. After 10000 ms without one, comp is removed anyway.
                    while (prompt == null)
                    {
                        Thread.Sleep(10);

                        prompt = CMEXT.FindInputBox(IntPtr.Zero);
                        if (prompt != null)
                        {
                            prompt.Cancel();
                            app.VBE.ActiveVBProject.VBComponents.Remove(comp);
                            break;
                        }
                        else
                        {
                            if ((DateTime.Now - now).TotalMilliseconds >= 10000)
                            {
                                app.VBE.ActiveVBProject.VBComponents.Remove(comp);
                                break;
                            }
                        }
                    }

                    // Hides the Access main window found by its handle.
                    Window invisible = new Window((IntPtr)app.hWndAccessApp(), null);
                    invisible.Hide();

                    return message;
                }
                else
                {
                    // Editor window not visible: message boxes are still collected, and the save
                    // prompt that follows them is waited for in the same way.
                    string message = String.Empty;

                    Window[] windows = Window.FindWindow(null, new string[] { app.VBE.MainWindow.Caption });
                    if (windows.Length == 0)
                        return null;

                    Window mainWindow = windows[0];

                    IMessageBox[] boxes = CMEXT.FindMessageBoxesByCaption(app.VBE.MainWindow.Caption);
                    if (boxes != null)
                    {
                        // 이 쓰레드를 죽이기 전에 프로그램 메시지 박스가 있다면 모두 listing
                        foreach (IMessageBox box in boxes)
                        {
                            message += box.Message + "\r\n";
                            box.Close();
                        }

                        // 메시지 박스보다 파일 저장 prompt가 뒤에 나타나기 때문에 기다려준다.
                        IInputBox prompt = null;
                        DateTime starttime = DateTime.Now;

                        while (prompt == null)
                        {
                            Thread.Sleep(10);
                            prompt = CMEXT.FindInputBox(IntPtr.Zero);
                            if (prompt != null)
                            {
                                prompt.Cancel();
                                app.VBE.ActiveVBProject.VBComponents.Remove(comp);
                                break;
                            }
                            else
                            {
                                if ((DateTime.Now - starttime).TotalMilliseconds >= 10000)
                                {
                                    // 타임아웃이 나게 된다면 그냥 닫아버려야 한다
                                    app.VBE.ActiveVBProject.VBComponents.Remove(comp);
                                    break;
                                }
                            }
                        }
                        
                        

                        // 메시지 상자가 떴다는 건 채점에는 문제가 없어도 별 다른 문제가 있다는 뜻
                        // 또는 코드가 에러가 났다는 뜻
                        Window invisible = new Window((IntPtr)app.hWndAccessApp(), null);
                        invisible.Hide();

                        return message;
                    }
                    else
                    {


                        // With no message box, an input box captioned "다른 이름으로 저장" is confirmed
                        // with OK and null is returned; any other input box is left alone.
                        IInputBox inputBox = CMEXT.FindInputBox(IntPtr.Zero);
                        if (inputBox != null)
                        {
                            if (inputBox.Caption == "다른 이름으로 저장")
                            {
                                inputBox.OK();

                                app.VBE.ActiveVBProject.VBComponents.Remove(comp);

                                return null;
                            }
                        }
                    }
                }
            }

            // Reached after a joined run, or when nothing was found. In the second case the result
            // may still be unset if the worker has not finished within the 250 ms.
            app.VBE.ActiveVBProject.VBComponents.Remove(comp);
            return param.Result;
        }

        /// <summary>
        /// Stores what Application.Run returns, or the exception message when the call throws, into
        /// the shared ProcedureParam.
        /// </summary>
        internal static void RunProcedureThreadMain(object param)
        {
            try
            {
                ProcedureParam p = param as ProcedureParam;
                p.Result = p.Application.Run(p.Argument);
            }
            catch (Exception ex)
            {
                (param as ProcedureParam).Result = ex.Message;
            }
        }

        /// <summary>
        /// [일반 모듈]에만 적용
        /// 문서 저장 때문에 수행 중 종료가 될 수도 있음
        /// 실행 종료 시 모듈은 삭제함
        /// 이벤트 프로시저 실행용
        /// </summary>
        ///
        internal static bool RunEventProcedure(Microsoft.Office.Interop.Access.Application app, string procname, out string error, bool isWait = true)
        {
            // Calls procname through a wrapper Function added in a new standard module, so a VBA
            // runtime error comes back as text instead of stopping the run. The wrapper returns ""
            // on success, or Err.Number and Err.Description joined by a full-width colon. An empty
            // result gives false; otherwise error is set and true is returned, so "13：Type
            // mismatch" gives error "Type mismatch". Text without exactly one full-width colon is
            // returned whole.
            error = string.Empty;

            // A random suffix keeps the wrapper name apart from procedures already in the project.
            Random rand = new Random();
            string exceptCatchProcName = "CatchMacroException" + rand.Next();
            string code = PROC_TYPE_FUNCTION + exceptCatchProcName + "() As String\r\n" +
                "   On Error Goto on_error\r\n" +
                "     Call " + procname + "\r\n" +
                "     " + exceptCatchProcName + " = \"\"\r\n" +
                "   Exit Function\r\n" +
                "on_error:\r\n" +
                "     " + exceptCatchProcName + " = Err.Number & \"：\" & Err.Description\r\n" +
                "End Function";

            VBComponent comp = null;
            try
            {
                // A failure to add a module becomes InteropOfficeException, which Check records as
                // an error on the item.
                comp = app.VBE.ActiveVBProject.VBComponents.Add(vbext_ComponentType.vbext_ct_StdModule);
            }
            catch (COMException)
            {
                throw new InteropOfficeException("Microsoft Office Access 프로그램이 손상되어 제대로 채점할 수 없습니다. Microsoft Office 프로그램을 완전히 제거하고 다시 설치해보시기 바랍니다.");
            }
            comp.CodeModule.AddFromString(code);

            string errorValue = RunProcedureOnThread(app, comp, exceptCatchProcName, isWait);
            if (string.IsNullOrEmpty(errorValue))
                return false;

            // Splitting on the full-width colon means ordinary colons inside the description do
            // not split it.
            string[] values = errorValue.Split('：');
            if (values.Length != 2)
            {
                error = errorValue;
                return true;
            }

            // The part before the separator must be a number; it is the VBA error number.
            int code_value = Convert.ToInt32(values[0]);
            string err_desc = values[1];

            // Error 1004 mentioning "_Application" is handled by running the procedure once more
            // under On Error Resume Next, through a fixed-name Sub in another module that is then
            // removed. The result counts as no error.
            if (code_value == 1004 && err_desc.Contains("_Application"))
            {
                // 메시지 상자가 떴다는 건 채점에는 문제가 없어도 별 다른 문제가 있다는 뜻
                // 또는 코드가 에러가 났다는 뜻
                // 일단 코드를 팝업이 안 뜨게 한 번 더 돌리고
                // 확인해서 팝업이 떴으면 넘기고
                // 팝업이 안 떴다면 실패로 판단
                string codeNoError = "Sub CatchMacroException()\r\n" +
                    "   On Error Resume Next\r\n" +
                    "   Call " + procname + "\r\n" +
                    "End Sub";

                VBComponent newComp = app.VBE.ActiveVBProject.VBComponents.Add(vbext_ComponentType.vbext_ct_StdModule);
                newComp.CodeModule.AddFromString(codeNoError);

                // Runs by its fixed name, so the call reaches the Sub just added only if no other
                // procedure in the project has that name.
                app.Application.Run("CatchMacroException");
                app.VBE.ActiveVBProject.VBComponents.Remove(newComp);

                return false;
            }
            else
            {
                error = err_desc;
                return true;
            }
        }

        /// <summary>
        /// [폼/보고서 개체 모듈]에만 적용
        /// 문서 저장 때문에 수행 중 종료가 될 수도 있음
        /// 실행 종료 시 모듈은 삭제함
        /// 이벤트 프로시저 실행용
        /// </summary>
        internal static bool RunEventProcedureInModule(Microsoft.Office.Interop.Access.Application app, Microsoft.Office.Interop.Access.Module module, string procname, out string error, bool isWait = true)
        {
            // Runs a procedure of a form or report class module, where event handlers are private.
            // A public wrapper Sub is added to that module and called through RunEventProcedure by
            // a qualified name.
            error = string.Empty;

            Random rand = new Random();
            string exceptCatchProcName = "RunPrivateSubInSheet" + rand.Next();
            string code = "Public Sub " + exceptCatchProcName + "()\r\n" +
                "   Call " + procname + "\r\n" +
                "End Sub";

            module.AddFromString(code);

            // By default the wrapper is reached as Module.Wrapper.
            string realProcName = module.Name + "." + exceptCatchProcName;

            // A module name containing a space cannot be written that way, so an open form or
            // report is reached through the Forms or Reports collection instead. For example,
            // "Form_주문 입력" becomes Forms.Item("주문 입력").RunPrivateSubInSheet plus the suffix.
            if (module.Name.Contains(' '))
            {
                if (module.Name.StartsWith("Form_"))
                {
                    // 5 and 7 are the lengths of the "Form_" and "Report_" prefixes.
                    string formName = module.Name.Substring(5, module.Name.Length - 5);
                    realProcName = "Forms.Item(\"" + formName + "\")." + exceptCatchProcName;
                }
                else if (module.Name.StartsWith("Report_"))
                {
                    string reportName = module.Name.Substring(7, module.Name.Length - 7);
                    realProcName = "Reports.Item(\"" + reportName + "\")." + exceptCatchProcName;
                }
            }

            return RunEventProcedure(app, realProcName, out error, isWait);
        }

        /// <summary>
        /// 이벤트에 사용자 정의한 코드를 실행함.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="module"></param>
        /// <param name="code"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        internal static bool RunCustomCodeInModule(Microsoft.Office.Interop.Access.Application app, Microsoft.Office.Interop.Access.Module module, string methodname, string code, out string error, bool isWait = true)
        {
            // Adds caller-supplied code to module and calls methodname with the same name
            // qualification as RunEventProcedureInModule. It always runs without waiting, so
            // popups are collected as in RunProcedureOnThread.
            module.AddFromString(code);
            string realProcName = module.Name + "." + methodname;
            if (module.Name.Contains(' '))
            {
                if (module.Name.StartsWith("Form_"))
                {
                    string formName = module.Name.Substring(5, module.Name.Length - 5);
                    realProcName = "Forms.Item(\"" + formName + "\")." + methodname;
                }
                else if (module.Name.StartsWith("Report_"))
                {
                    string reportName = module.Name.Substring(7, module.Name.Length - 7);
                    realProcName = "Reports.Item(\"" + reportName + "\")." + methodname;
                }
            }

            return RunEventProcedure(app, realProcName, out error, false);
        }

        // access의 메시지와 데이터 코드
        internal static KeyValuePair<string, string>[] ControlTypes = new KeyValuePair<string, string>[] {
            new KeyValuePair<string, string>("100", "레이블"),
            new KeyValuePair<string, string>("101", "사각형"),
            new KeyValuePair<string, string>("102", "선"),
            new KeyValuePair<string, string>("103", "이미지"),
            new KeyValuePair<string, string>("104", "명령 단추"),
            new KeyValuePair<string, string>("106", "확인란"),
            new KeyValuePair<string, string>("107", "옵션 그룹"),
            new KeyValuePair<string, string>("108", "바운드 개체 틀"),
            new KeyValuePair<string, string>("109", "텍스트 상자"),
            new KeyValuePair<string, string>("110", "목록 상자"),
            new KeyValuePair<string, string>("111", "콤보 상자"),
            new KeyValuePair<string, string>("112", "하위 폼/하위 보고서"),
            new KeyValuePair<string, string>("114", "언바운드 개체 틀"),
            new KeyValuePair<string, string>("122", "토글 단추"),
            new KeyValuePair<string, string>("123", "탭 컨트롤"),
            new KeyValuePair<string, string>("124", "페이지"),
            new KeyValuePair<string, string>("126", "첨부 파일"),
            new KeyValuePair<string, string>("129", "탐색 컨트롤"),
            new KeyValuePair<string, string>("130", "탐색 단추")
        };

        /// <summary>
        /// Pairs for GetPropertySwitch that turn Format property values into Korean labels by exact
        /// match; "Currency" and the backslash currency pattern both give "통화".
        /// </summary>
        internal static KeyValuePair<string, string>[] Formats = new KeyValuePair<string, string>[] {
            new KeyValuePair<string, string>( "General Date", "기본 날짜" ),
            new KeyValuePair<string, string>( "Long Date", "자세한 날짜" ),
            new KeyValuePair<string, string>( "Medium Date", "보통 날짜" ),
            new KeyValuePair<string, string>( "Short Date", "간단한 날짜" ),
            new KeyValuePair<string, string>( "Long Time", "자세한 시간" ),
            new KeyValuePair<string, string>( "Short Time", "간단한 시간" ),
            new KeyValuePair<string, string>( "General Number", "일반 숫자" ),
            new KeyValuePair<string, string>( "Fixed", "고정" ),
            new KeyValuePair<string, string>( "Standard", "표준" ),
            new KeyValuePair<string, string>( "Percent", "백분율" ),
            new KeyValuePair<string, string>( "Scientific", "공학용" ),
            new KeyValuePair<string, string>( "Currency", "통화" ),
            new KeyValuePair<string, string>( "\\#,##0;-\\#,##0", "통화" ),
            new KeyValuePair<string, string>( "€#,##0.00;-€#,##0.00", "유로" ),
        };

        /// <summary>
        /// 데이터베이스에 주어진 이름의 매크로 개체가 있는지 확인함
        /// </summary>
        internal static bool HasMacro(Microsoft.Office.Interop.Access.Application app, string macro)
        {
            // Looks for a macro object by exact name among the documents of the DAO "Scripts"
            // container of the current database.
            Database db = app.CurrentDb();
            Container contain = db.Containers["Scripts"];
            foreach (Document doc in contain.Documents)
            {
                if (doc.Name == macro)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 정의하지 않은 매크로 실행
        /// 일반 모듈에서만 실행 가능
        /// 수식, 폼/보고서 매크로 실행 불가능
        /// </summary>
        internal static bool RunMacro(Microsoft.Office.Interop.Access.Application app, string macro, out string error)
        {
            // Runs the macro on a worker thread and reads the error after only 250 ms. A failure
            // that comes later is not seen and gives false, and the thread is not joined.
            Thread th = new Thread(new ParameterizedThreadStart(RunMacroAsync));
            MacroAsyncParam param = new MacroAsyncParam( app, macro );
            th.Start(param);

            Thread.Sleep(250);

            error = param.Error;

            // True means an error message was recorded.
            return !string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// 폼/보고서 개체 매크로 실행
        /// 폼/보고서 개체의 매크로는 얻기가 힘들고, 데이터 포맷이 이진 데이터라 처리 불가함
        /// 따라서 폼/보고서 객체의 매크로는 RunMacro에서 실행할 수 없으므로, 임시 매크로로 추가 후 실행하고 임시 매크로는 삭제하는 과정이 필요함
        /// </summary>
        internal static bool RunEmbededMacro(Microsoft.Office.Interop.Access.Application app, string macro, out string error)
        {
            // An embedded macro exists only as text. It is written to a temporary
            // accesscm.<n>.macro.txt file, loaded as a new macro object under a random name and
            // run with RunMacro; the text file is deleted right after loading.
            string localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string filename = localPath + "\\accesscm." + Randomizer.Next() + ".macro.txt";
            ExportEmbeddedMacro(filename, macro);

            string macroName = "EmbeddedMacro" + Randomizer.Next();

            // LoadFromText creates the macro object from the text file, so the file has to exist
            // until this call returns.
            app.LoadFromText(AcObjectType.acMacro, macroName, filename);
            File.Delete(filename);

            return RunMacro(app, macroName, out error);
        }

        /// <summary>
        /// Writes the macro text as UTF-8, replacing any existing file.
        /// </summary>
        internal static void ExportEmbeddedMacro(string filename, string macro)
        {
            FileStream file = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter writer = new StreamWriter(file, Encoding.UTF8);

            // 폼/보고서에 포함된 매크로의 문자열
            writer.Write(macro);

            writer.Close();
            file.Close();
        }

        /// <summary>
        /// Shared between RunMacro and its worker: the worker sets Error, and RunMacro reads it
        /// after its wait.
        /// </summary>
        class MacroAsyncParam
        {
            public Microsoft.Office.Interop.Access.Application Application;
            public string Macro;
            public string Error;

            public MacroAsyncParam(Microsoft.Office.Interop.Access.Application _app, string _macro)
            {
                Application = _app;
                Macro = _macro;
            }
        }

        /// <summary>
        /// Only a COMException from DoCmd.RunMacro is recorded in Error.
        /// </summary>
        internal static void RunMacroAsync(object args)
        {
            MacroAsyncParam param = args as MacroAsyncParam;
            try
            {
                param.Application.DoCmd.RunMacro(param.Macro);
            }
            catch (COMException ex)
            {
                param.Error = ex.Message;
            }
        }

        /// <summary>
        /// 별도 쓰레드에서 정의한 함수 호출
        /// 이 함수를 호출할 때 팝업 윈도우가 생길 수도 있으니 이 함수의 반환값은 error로 판단
        /// </summary>
        internal static bool RunBlockOnThread(Microsoft.Office.Interop.Access.Application app, out string error, BlockHandler handler)
        {
            // Runs handler on a worker thread, waits 250 ms, and returns true when the editor
            // window appeared or message boxes were found, with their text in error. The handling
            // follows RunProcedureOnThread, with three differences: the input box is looked up
            // under the Access window handle, the search lasts only 1000 ms, and there is no
            // component to remove. The worker is not awaited.
            Thread th = new Thread(BlockThread);
            th.Start(handler);

            Thread.Sleep(250);

            if (app.VBE.MainWindow.Visible == true)
            {
                error = string.Empty;
                
                // 이 쓰레드를 죽이기 전에 프로그램 메시지 박스가 있다면 모두 listing
                Window[] windows = Window.FindWindow(null, new string[] { app.VBE.MainWindow.Caption });
                // No window with the editor's caption means there is nothing to collect, and false
                // is returned.
                if (windows.Length == 0)
                    return false;

                
                Window mainWindow = windows[0];
                
                IMessageBox[] boxes = CMEXT.FindMessageBoxesByCaption(app.VBE.MainWindow.Caption);
                if (boxes != null)
                {
                    foreach (IMessageBox box in boxes)
                    {
                        error += box.Message + "\r\n";
                        box.Close();
                    }
                }
                Thread.Sleep(100);
                // Closing the editor window is expected to bring up a save prompt, which the loop
                // below cancels.
                mainWindow.Close();

                // 파일저장 Dialog가 나타날 것은 각오하고 이것을 죽이면 이 쪽으로 옴.
                IInputBox prompt = null;
                DateTime now = DateTime.Now;
                while (prompt == null)
                {
                    Thread.Sleep(10);
                    prompt = CMEXT.FindInputBox(new IntPtr(app.hWndAccessApp()));
                    if (prompt != null)
                    {
                        prompt.Cancel();
                        break;
                    }
                    else
                    {
                        if ((DateTime.Now - now).TotalMilliseconds >= 1000)
                        {
                            // 타임아웃이 나게 된다면 그냥 닫아버려야 한다
                            break;
                        }
                    }
                }

                Window invisible = new Window(new IntPtr(app.hWndAccessApp()), null);
                invisible.Hide();

                return true;
            }
            else
            {
                error = string.Empty;

                Window[] windows = Window.FindWindow(null, new string[] { app.VBE.MainWindow.Caption });
                if (windows.Length == 0)
                    return false;

                Window mainWindow = windows[0];

                IMessageBox[] boxes = CMEXT.FindMessageBoxesByCaption(app.VBE.MainWindow.Caption);
                if (boxes != null)
                {
                    // 이 쓰레드를 죽이기 전에 프로그램 메시지 박스가 있다면 모두 listing
                    foreach (IMessageBox box in boxes)
                    {
                        error += box.Message + "\r\n";
                        box.Close();
                    }

                    // 메시지 상자가 떴다는 건 채점에는 문제가 없어도 별 다른 문제가 있다는 뜻
                    // 또는 코드가 에러가 났다는 뜻
                    Window invisible = new Window((IntPtr)app.hWndAccessApp(), null);
                    invisible.Hide();

                    return true;
                }
                else
                {
                    // Nothing appeared within the wait, which counts as no error.
                    error = string.Empty;
                    return false;
                }
            }
        }

        internal delegate void BlockHandler();
        /// <summary>
        /// Worker entry point: casts the argument back to BlockHandler and invokes it.
        /// </summary>
        internal static void BlockThread(object args)
        {
            BlockHandler handler = args as BlockHandler;
            handler();
        }
        #endregion
        #endregion
        #endregion
        #endregion

        #region 데이터 구조

        /// <summary>
        /// 채점 정보 (이름, 비밀번호, 원본 파일, 채점 파일, 시험 파일)
        /// </summary>
        public struct SourceFileInfo
        {
            /// <summary>
            /// Name is matched by FindIndexByName, and Password opens the submitted file. The three
            /// file fields are entry names inside the package when Package is set, and file paths
            /// otherwise.
            /// </summary>
            public string Name;
            public string Package;
            public string Password;
            public string SourceFilename;
            public string CheckFilename;
            public string ExamFilename;

            /// <summary>
            /// A null or empty Package means the files are read from disk.
            /// </summary>
            public bool IsInPackage
            {
                get { return !string.IsNullOrEmpty(Package); }
            }

            /// <summary>
            /// Parses one index line from a package, which must hold exactly five tab-separated
            /// fields: name, password, and the answer, check and exam entry names.
            /// </summary>
            public SourceFileInfo(string package, string line)
            {
                // 이름 TAB 비밀번호 TAB 원본파일 TAB 채점파일 TAB 시험파일
                string[] datas = line.Split('\t');
                if (datas.Length != 5)
                    throw new InvalidDataException("파일 정보의 데이터가 잘못됐습니다.");

                Name = datas[0];
                Package = package;
                Password = datas[1];
                SourceFilename = datas[2];
                CheckFilename = datas[3];
                ExamFilename = datas[4];
            }

            /// <summary>
            /// Builds a disk-based entry; Package is null, so IsInPackage is false.
            /// </summary>
            public SourceFileInfo(string name, string password, string sourcePath, string checkPath, string examPath)
            {
                Name = name;
                Package = null;
                Password = password;
                SourceFilename = sourcePath;
                CheckFilename = checkPath;
                ExamFilename = examPath;
            }
        }

        /// <summary>
        /// 묶음 파일 비밀번호 정보
        /// </summary>
        struct PackageInfo
        {
            /// <summary>
            /// decryptPassword, when not empty, opens the package through Encryption; filePassword
            /// opens its zip entries.
            /// </summary>
            public string decryptPassword;
            public string filePassword;

            public PackageInfo(string encrypt, string file)
            {
                decryptPassword = encrypt;
                filePassword = file;
            }
        }
        #endregion
    }
}
