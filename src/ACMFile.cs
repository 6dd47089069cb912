/*
 * Loads one Access database through the Office interop and keeps in-memory snapshots of its
 * tables, queries, relations, forms and reports, each keyed by name. The constructor opens the
 * file in the given Application and reads each collection in that fixed order under its own
 * progress child. Only after that does it store the Application, so the instance owns the Access
 * process from then on. Lookup methods read the cached dictionaries, while RunSQL and ExecuteSQL
 * go back to the live database through that Application. Dispose closes the database, quits Access
 * and acts on its main window handle, after which the SQL methods can no longer be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Access;
using Microsoft.Office.Interop.Access.Dao;
using Check;

namespace AccessCM2007
{
    internal class ACMFile : IDisposable
    {
        public delegate void ProcessProc(string message, float percent);

        /// <summary>
        /// Each collection is keyed by the object's Name, so Add throws ArgumentException if a
        /// second object with the same name is read. The public name and value properties expose
        /// live dictionary views, not copies.
        /// </summary>
        protected Dictionary<string, ACMTableDef> TableDefList = new Dictionary<string, ACMTableDef>();
        public IEnumerable<string> TableDefNames { get { return TableDefList.Keys; } }
        public IEnumerable<ACMTableDef> TableDefs { get { return TableDefList.Values; } }

        protected Dictionary<string, ACMQueryDef> QueryDefList = new Dictionary<string, ACMQueryDef>();
        public IEnumerable<string> QueryDefNames { get { return QueryDefList.Keys; } }
        public IEnumerable<ACMQueryDef> QueryDefs { get { return QueryDefList.Values; } }

        protected Dictionary<string, ACMRelation> RelationList = new Dictionary<string, ACMRelation>();
        public IEnumerable<string> RelationNames { get { return RelationList.Keys; } }
        public IEnumerable<ACMRelation> Relations { get { return RelationList.Values; } }

        protected Dictionary<string, ACMForm> FormList = new Dictionary<string, ACMForm>();
        public IEnumerable<string> FormNames { get { return FormList.Keys; } }
        public IEnumerable<ACMForm> Forms { get { return FormList.Values; } }

        protected Dictionary<string, ACMReport> ReportList = new Dictionary<string, ACMReport>();
        public IEnumerable<string> ReportNames { get { return ReportList.Keys; } }
        public IEnumerable<ACMReport> Reports { get { return ReportList.Values; } }

        public Application Application { get; private set; }

        /// <summary>
        /// Set once Dispose has run with a stored Application, so later Dispose calls, including
        /// the finalizer's, do nothing.
        /// </summary>
        bool Disposed
        {
            get;
            set;
        }

        /// <summary>
        /// Reads everything eagerly. Any interop failure or duplicate name throws out of the
        /// constructor, leaving the object without an Application and the database still open in
        /// app.
        /// </summary>
        public ACMFile(string name, Application app, string filename, string password, ProgressItem item)
        {
            item.Begin(name + " 파일을 읽는 중 입니다.");

            ProgressItem tableItem = new ProgressItem("테이블 읽기", item);
            ProgressItem queryItem = new ProgressItem("쿼리 읽기", item);
            ProgressItem relationItem = new ProgressItem("관계 읽기", item);
            ProgressItem formItem = new ProgressItem("폼 읽기", item);
            ProgressItem reportItem = new ProgressItem("보고서 읽기", item);

            // Opens the file non-exclusively (false) with the given password; the Database from
            // CurrentDb is the handle every later step reads from.
            app.OpenCurrentDatabase(filename, false, password);
            Database db = app.CurrentDb();

            // A null Database is treated as a file whose format cannot be read.
            if (db == null)
            {
                throw new InvalidVersionException("액세스 파일의 버전이 달라 파일을 읽을 수 없습니다.");
            }

            int i = 0;

            using (tableItem.Begin(name + "의 테이블 정의를 읽는 중입니다."))
            {
                // Child progress items are created up front, one per table, so the parent knows
                // the full count before the loop; i then pairs each enumerated TableDef with its
                // slot.
                ProgressItem[] items = new ProgressItem[db.TableDefs.Count];
                for (int j = 0; j < db.TableDefs.Count; j++)
                {
                    items[j] = new ProgressItem((j + 1) + "번 테이블 정의 읽기", tableItem);
                }

                i = 0;
                foreach (TableDef td in db.TableDefs)
                {
                    using (items[i++].Begin(td.Name + " 테이블 정의를 읽고 있습니다."))
                    {
                        int attributes = td.Attributes;
                        int hiddenFlag = (int)TableDefAttributeEnum.dbHiddenObject;
                        int systemFlag = (int)TableDefAttributeEnum.dbSystemObject;
                        // A table is skipped when its attributes contain the hidden flag, the
                        // system flag or bit 2, or equal int.MinValue. For example, attributes 0
                        // is kept, while any value with the system flag set is left out regardless
                        // of its other bits.
                        bool skip = (attributes & hiddenFlag) == hiddenFlag
                            || (attributes & systemFlag) == systemFlag
                            || (attributes & 2) == 2
                            || attributes == int.MinValue;
                        if (!skip)
                        {
                            ACMTableDef ac = new ACMTableDef(td, db);
                            TableDefList.Add(ac.Name, ac);
                        }
                    }
                }
            }

            // Queries use the same pattern of pre-built child items indexed by i, but every
            // QueryDef is kept, with no attribute filtering.
            using (queryItem.Begin(name + "의 쿼리 정의를 읽는 중입니다."))
            {
                ProgressItem[] items = new ProgressItem[db.QueryDefs.Count];
                for (int j = 0; j < db.QueryDefs.Count; j++)
                {
                    items[j] = new ProgressItem((j + 1) + "번 쿼리 정의 읽기", queryItem);
                }

                i = 0;
                foreach (QueryDef qd in db.QueryDefs)
                {
                    using (items[i++].Begin(qd.Name + " 쿼리 정의를 읽고 있습니다."))
                    {
                        ACMQueryDef ac = new ACMQueryDef(qd);
                        QueryDefList.Add(ac.Name, ac);
                    }
                }
            }

            using (relationItem.Begin(name + "의 관계를 읽는 중입니다."))
            {
                ProgressItem[] items = new ProgressItem[db.Relations.Count];
                for (int j = 0; j < db.Relations.Count; j++)
                {
                    items[j] = new ProgressItem((j + 1) + "번 관계 읽기", relationItem);
                }

                i = 0;
                foreach (Relation r in db.Relations)
                {
                    using (items[i++].Begin(r.Name + " 쿼리 정의를 읽고 있습니다."))
                    {
                        ACMRelation ac = new ACMRelation(r);
                        RelationList.Add(ac.Name, ac);
                    }
                }
            }

            using (formItem.Begin(name + "의 폼 정보를 읽는 중입니다."))
            {
                ProgressItem[] items = new ProgressItem[app.CurrentProject.AllForms.Count];
                for (int j = 0; j < app.CurrentProject.AllForms.Count; j++)
                {
                    items[j] = new ProgressItem((j + 1) + "번 폼 정보", formItem);
                }

                i = 0;
                foreach (AccessObject f in app.CurrentProject.AllForms)
                {
                    // Each form is opened in design view so its definition can be read;
                    // app.Forms[0] then relies on that form being the only open form.
                    app.DoCmd.OpenForm(f.Name, AcFormView.acDesign, System.Type.Missing, System.Type.Missing, AcFormOpenDataMode.acFormPropertySettings, AcWindowMode.acWindowNormal, System.Type.Missing);
                    Form form = app.Forms[0];
                    // Unlike tables and queries, the form reader receives its progress slot and
                    // drives it itself.
                    ACMForm ac = new ACMForm(form, items[i++]);
                    FormList.Add(ac.Name, ac);

                    // Forms are closed with acSaveYes, whereas reports below are closed with
                    // acSaveNo.
                    app.DoCmd.Close(AcObjectType.acForm, f.Name, AcCloseSave.acSaveYes);
                }
            }

            using (reportItem.Begin(name + "의 보고서 정보를 읽는 중입니다."))
            {
                ProgressItem[] items = new ProgressItem[app.CurrentProject.AllReports.Count];
                for (int j = 0; j < app.CurrentProject.AllReports.Count; j++)
                {
                    items[j] = new ProgressItem((j + 1) + "번 보고서 정보", reportItem);
                }

                i = 0;
                foreach (AccessObject r in app.CurrentProject.AllReports)
                {
                    app.DoCmd.OpenReport(r.Name, AcView.acViewDesign, System.Type.Missing, System.Type.Missing, AcWindowMode.acWindowNormal, System.Type.Missing);
                    Report report = app.Reports[0];
                    ACMReport ac = new ACMReport(report, items[i++]);
                    ReportList.Add(ac.Name, ac);

                    app.DoCmd.Close(AcObjectType.acReport, r.Name, AcCloseSave.acSaveNo);
                }
            }

            // app is handed over only once the file is read: until then the caller still quits it.
            Application = app;
            item.Done(name + " 읽기를 완료했습니다.");
        }

        /// <summary>
        /// Runs only if Dispose was never called; it passes false, but Dispose(bool) does the same
        /// COM cleanup either way.
        /// </summary>
        ~ACMFile()
        {
            Dispose(false);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Cleanup needs a stored Application, which exists only after a constructor that finished.
        /// Each COM call is wrapped so that a failing close or quit does not stop the remaining
        /// steps.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed && Application != null) 
            {
                // The window handle is read first because Application is cleared below and the
                // handle is still needed at the end.
                int hWnd = Application.hWndAccessApp();

                if (Application != null)
                {
                    try
                    {
                        Application.CloseCurrentDatabase();
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        Application.Quit(AcQuitOption.acQuitSaveAll);
                    }
                    catch (Exception)
                    {
                    }
                }

                Application = null;

                // Forcing a collection and waiting for finalizers lets pending runtime wrappers
                // around Access COM objects release their references before the window is acted
                // on.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Wraps the handle captured above and calls Kill on it as the last step, after
                // Quit.
                WeldeniaCustom.Window h = new WeldeniaCustom.Window(new IntPtr(hWnd), null);
                h.Kill();

                Disposed = true;
            }
        }
        #endregion


        #region Get Functions

        /// <summary>
        /// Returns null rather than throwing when no table of that name was loaded; tables skipped
        /// by the attribute filter are never present.
        /// </summary>
        public ACMTableDef GetTableDef(string name)
        {
            return TableDefList.ContainsKey(name) ? TableDefList[name] : null;
        }
        public ACMQueryDef GetQueryDef(string name)
        {
            return QueryDefList.ContainsKey(name) ? QueryDefList[name] : null;
        }
        public ACMRelation GetRelation(string name)
        {
            return RelationList.ContainsKey(name) ? RelationList[name] : null;
        }

        /// <summary>
        /// Linear scan returning the first relation whose table, foreign table and field match,
        /// without comparing ForeignField. Returns null when none match; which relation counts as
        /// first follows dictionary enumeration order.
        /// </summary>
        public ACMRelation FindRelation(string table, string foreignTable, string field)
        {
            foreach (ACMRelation item in RelationList.Values)
            {
                if (item.Table != table)
                {
                    continue;
                }
                if (item.ForeignTable != foreignTable)
                {
                    continue;
                }
                if (item.Field != field)
                {
                    continue;
                }

                return item;
            }

            return null;
        }
        /// <summary>
        /// Same scan, but ForeignField must match too, so a relation is found only when all four
        /// names agree. The parameter order differs from the three-argument overload: field comes
        /// second here.
        /// </summary>
        public ACMRelation FindRelation(string table, string field, string foreignTable, string foreignField)
        {
            foreach (ACMRelation item in RelationList.Values)
            {
                if (item.Table != table)
                {
                    continue;
                }
                if (item.Field != field)
                {
                    continue;
                }
                if (item.ForeignTable != foreignTable)
                {
                    continue;
                }
                if (item.ForeignField != foreignField)
                {
                    continue;
                }

                return item;
            }

            return null;
        }
        public ACMForm GetForm(string name)
        {
            return FormList.ContainsKey(name) ? FormList[name] : null;
        }
        public ACMReport GetReport(string name)
        {
            return ReportList.ContainsKey(name) ? ReportList[name] : null;
        }

        #endregion


        /// <summary>
        /// Runs the statement through DoCmd against the open database. It needs Application, so
        /// calling it after Dispose throws NullReferenceException.
        /// </summary>
        public void RunSQL(string _query)
        {
            Application.DoCmd.RunSQL(_query);
        }

        /// <summary>
        /// Opens a recordset for the query and returns text from its current record only, or null
        /// when the recordset reports no records.
        /// </summary>
        public string ExecuteSQL(string _query, string _field)
        {
            Database db = Application.CurrentDb();
            Recordset rs = db.OpenRecordset(_query);

            if (rs.RecordCount == 0)
            {
                rs.Close();
                return null;
            }
            else
            {
                // With no field name, every field of the current record is joined with commas. For
                // values 5, "x" and a null, the builder holds "5,x," and the trim gives "5,x", so
                // a trailing empty value leaves no mark.
                if (string.IsNullOrEmpty(_field))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    foreach (Field field in rs.Fields)
                    {
                        sb.Append(Convert.ToString(field.Value) + ",");
                    }
                    string s = sb.ToString();
                    // Only one trailing comma is removed; a recordset with no fields yields an
                    // empty string, not null.
                    if (s.EndsWith(","))
                        s = s.Substring(0, s.Length - 1);

                    rs.Close();
                    return s;
                }
                else
                {
                    // With a field name, only that field is converted, so a null value comes back
                    // as an empty string rather than null.
                    string value = Convert.ToString(rs.Fields[_field].Value);
                    rs.Close();
                    return value;
                }
            }
        }
    }
}
