using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WIND.Tests
{
    /// <summary>
    /// The program's folder (Application.StartupPath, where the tests run) with a fresh stand-in
    /// server database, and the way the tests drive the program's forms and dialogs.
    /// </summary>
    static class Harness
    {
        public static readonly string Home = Application.StartupPath;

        /// <summary>
        /// A fresh database from the stand-in's SQL script, then the given statements; no login
        /// file and no error log left from another test.
        /// </summary>
        public static void FreshDatabase(params string[] sSql)
        {
            foreach (string sFile in new[] { "WIND.db", "UserLoginInfo.xml", "ErrorLog.txt" })
                File.Delete(Path.Combine(Home, sFile));
            Sql(File.ReadAllText(Path.Combine(Home, "WIND.sql")));
            foreach (string s in sSql)
                Sql(s);
        }

        public static void Sql(string sSql)
        {
            Value(sSql);
        }

        public static string Value(string sSql)
        {
            using (SqliteConnection oConn = new SqliteConnection("Data Source=" + Path.Combine(Home, "WIND.db")))
            {
                oConn.Open();
                using (SqliteCommand oCmd = new SqliteCommand(sSql, oConn))
                using (SqliteDataReader oReader = oCmd.ExecuteReader())
                {
                    string sFirst = oReader.Read() ? Convert.ToString(oReader[0]) : null;
                    while (oReader.NextResult()) { }
                    return sFirst;
                }
            }
        }

        /// <summary>
        /// The row that lets the automatic sign-in know the current account, as clsDB reads it.
        /// </summary>
        public static string KnownAccount(string sLoginName)
        {
            return "INSERT INTO USER_AUTHENTICATION_DETAILS VALUES ('" + sLoginName + "', '" + Environment.UserName.ToUpper() + "', '" + Environment.UserDomainName + "')";
        }

        /// <summary>
        /// A clsDB on a Tools set up as FrmMain_Load sets it up.
        /// </summary>
        public static clsDB Connect(out Tools oTools)
        {
            oTools = null;
            new clsDB(ref oTools).OpenConfig(ref oTools);
            return new clsDB(ref oTools);
        }

        /// <summary>
        /// Runs the body on a fresh UI thread. Each modal window that comes up meanwhile (a
        /// message box or the login dialog) goes to the next answer, or is closed with OK when
        /// none is left. Gives the windows' texts in order; the forms left open are disposed.
        /// </summary>
        public static List<string> Run(Action body, params Action<Form>[] answers)
        {
            List<string> texts = new List<string>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                Form last = null;
                int next = 0;
                timer.Tick += delegate
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (top == null || top == last)
                        return;
                    last = top;
                    FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    texts.Add(text != null ? (string)text.GetValue(top) : top.Text);
                    Action<Form> answer = next < answers.Length ? answers[next++] : Answer(DialogResult.OK);
                    top.BeginInvoke(answer, top);
                };
                timer.Start();
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    timer.Dispose();
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        f.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(90)), "The UI thread did not finish.");
            if (error != null)
                throw new Exception("The UI thread failed.", error);
            return texts;
        }

        public static Action<Form> Answer(DialogResult result)
        {
            return f => f.DialogResult = result;
        }

        /// <summary>
        /// Fills in the login dialog and presses its OK button.
        /// </summary>
        public static Action<Form> Login(string sName, string sPassword, bool bRemember = false)
        {
            return f =>
            {
                f.Controls["txtUserName"].Text = sName;
                f.Controls["txtPwd"].Text = sPassword;
                ((CheckBox)f.Controls["chkRembr"]).Checked = bRemember;
                ((Button)f.Controls["btnSubmit"]).PerformClick();
            };
        }

        /// <summary>
        /// Lets the UI thread's messages (and so its timers) run until the condition holds.
        /// </summary>
        public static bool Until(Func<bool> condition, int iSeconds = 20)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds);
            while (!condition() && DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// The program as Program.Main starts it, shown without a message loop of its own.
        /// </summary>
        public static FrmMain Start(string sLoginName = null)
        {
            FrmMain fm = new FrmMain();
            fm.iStartUp = 1;
            if (sLoginName != null)
                fm.WRENCHLOGINNAME = sLoginName;
            fm.Show();
            return fm;
        }

        /// <summary>
        /// The subjects listed in the open notice window, once one comes up.
        /// </summary>
        public static string[] NoticeSubjects()
        {
            Notification oNotice = null;
            Until(() => (oNotice = Application.OpenForms.OfType<Notification>().LastOrDefault(n => n.Visible)) != null);
            if (oNotice == null)
                return new string[0];
            string[] sSubjects = ((ListView)oNotice.Controls["lvMails"]).Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text).ToArray();
            oNotice.Close();
            return sSubjects;
        }

        /// <summary>
        /// The notice window as FrmMain.AlertingMessages makes it, with admin's unread mail.
        /// </summary>
        public static void ShowNotice(Action<Notification> act)
        {
            Tools oTools;
            clsDB objDb = Connect(out oTools);
            oTools.LoginName = "admin";
            DataSet dsAlert = null;
            string sErr = string.Empty;
            Assert.Equal(1, objDb.getMailDetails(oTools.LoginName, ref dsAlert, 1, ref sErr));
            Run(() =>
            {
                Notification oNotice = new Notification(ref oTools, ref objDb);
                oNotice.DtMailDetails = dsAlert.Tables[0].Copy();
                oNotice.Show();
                act(oNotice);
            });
        }

        /// <summary>
        /// Double-clicks the mail in the given row of the notice window.
        /// </summary>
        public static void OpenMail(Notification oNotice, int iRow)
        {
            ListView lvMails = (ListView)oNotice.Controls["lvMails"];
            lvMails.Items[iRow].Selected = true;
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lvMails, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Opens the tray menu as the user does; gives the names of its enabled items.
        /// </summary>
        public static string MenuState(FrmMain fm)
        {
            ContextMenuStrip oMenu = fm.notifyIcon1.ContextMenuStrip;
            oMenu.Show(Point.Empty);
            string sEnabled = string.Join(",", oMenu.Items.OfType<ToolStripMenuItem>().Where(i => i.Enabled).Select(i => i.Text));
            oMenu.Close();
            return sEnabled;
        }

        public static void Click(FrmMain fm, string sItem)
        {
            ContextMenuStrip oMenu = fm.notifyIcon1.ContextMenuStrip;
            oMenu.Show(Point.Empty);
            oMenu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == sItem).PerformClick();
            oMenu.Close();
        }
    }
}
