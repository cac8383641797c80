using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Shared;


namespace WIND
{
    /// <summary>
    /// The notice window. It lists the new mails that FrmMain hands it, marks them as popped up
    /// when it is shown, and marks a mail read when the user opens it.
    /// </summary>
    public partial class Notification : Form
    {
        private Tools oTools;
        private clsDB objDb;
        private DataTable dtMailDetails;
        private string sErr = string.Empty;

        public Notification(ref Tools roTools, ref clsDB oCls)
        {
            this.InitializeComponent();
            oTools = roTools;
            objDb = oCls;
        }

        public DataTable DtMailDetails
        {
            get { return dtMailDetails; }
            set { dtMailDetails = value; }
        }

        /// <summary>
        /// The mails are listed and marked as popped up, so that the timed check, which asks for
        /// POP_STATUS = 0, does not show them again.
        /// </summary>
        private void Notification_Load(object sender, EventArgs e)
        {
            StringBuilder sbMailIds = new StringBuilder();
            try
            {
                foreach (DataRow dr in dtMailDetails.Rows)
                {
                    ListViewItem lvItem = new ListViewItem(new string[] { dr["MAIL_FROM"].ToString(), dr["DATE"].ToString(), dr["PRIORITY"].ToString(), dr["SUBJECT"].ToString() });
                    lvItem.Tag = dr;
                    lvMails.Items.Add(lvItem);
                    if (sbMailIds.Length > 0)
                    {
                        sbMailIds.Append(",");
                    }
                    sbMailIds.Append(dr["MAIL_ID"].ToString());
                }
                if (dtMailDetails.Rows.Count == 1)
                {
                    objDb.UpdatePOPupStatus(Convert.ToInt32(dtMailDetails.Rows[0]["MAIL_ID"].ToString()));
                }
                else if (dtMailDetails.Rows.Count > 1)
                {
                    objDb.UpdatePOPupStatusBulk(sbMailIds.ToString());
                }
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "Notification", "WIND");
                }
                catch
                {
                    //do nothing
                }
            }
        }

        private void lvMails_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvMails.SelectedItems.Count > 0)
            {
                txtMessage.Text = ((DataRow)lvMails.SelectedItems[0].Tag)["MESSAGE"].ToString();
            }
        }

        /// <summary>
        /// Opening a mail marks it read, so Check Mail no longer lists it.
        /// </summary>
        private void lvMails_DoubleClick(object sender, EventArgs e)
        {
            if (lvMails.SelectedItems.Count > 0)
            {
                DataRow dr = (DataRow)lvMails.SelectedItems[0].Tag;
                objDb.UpdateMailREAD(Convert.ToInt32(dr["MAIL_ID"].ToString()), ref sErr);
            }
        }
    }
}
