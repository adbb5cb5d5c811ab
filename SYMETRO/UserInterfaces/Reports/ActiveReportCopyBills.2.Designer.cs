using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;

namespace SYMETRO.UserInterfaces.Reports
{
    partial class ActiveReportCopyBills
    {

        #region ActiveReport Designer generated code
        //
        // NOTE: The current Visual Studio Designer does not support the editing of ActiveReports.
        //       Please use the ActiveReports Designer, which can be opened by right-clicking the RPX file
        //       in the Solution Explorer, or within the Visual Studio Designer by right-clicking the report design surface, and
        //       selecting Edit Report. Modifications made to this file by the Visual Studio IDE may
        //       prevent it from being loaded by the ActiveReports Designer.
        public void InitializeReport()
        {
			this.LoadLayout(this.GetType(), "SYMETRO.UserInterfaces.Reports.ActiveReportCopyBills.rpx");
			this.PageHeader = ((DataDynamics.ActiveReports.PageHeader) (this.Sections["PageHeader"]));
			this.labelYear = ((DataDynamics.ActiveReports.Label) (this.PageHeader.Controls[0]));
			this.GroupHeader1 = ((DataDynamics.ActiveReports.GroupHeader) (this.Sections["GroupHeader1"]));
			this.copypayer1 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[0]));
			this.TextBox15 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[1]));
			this.pupilname1 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[2]));
			this.billdate1 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[3]));
			this.billno2 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[4]));
			this.term2 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[5]));
			this.pupilref5 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[6]));
			this.girono1 = ((DataDynamics.ActiveReports.TextBox) (this.GroupHeader1.Controls[7]));
			this.GroupHeader2 = ((DataDynamics.ActiveReports.GroupHeader) (this.Sections["GroupHeader2"]));
			this.Detail = ((DataDynamics.ActiveReports.Detail) (this.Sections["Detail"]));
			this.textBoxPupilRef = ((DataDynamics.ActiveReports.TextBox) (this.Detail.Controls[0]));
			this.textBoxYear = ((DataDynamics.ActiveReports.TextBox) (this.Detail.Controls[1]));
			this.textBoxChargeDate = ((DataDynamics.ActiveReports.TextBox) (this.Detail.Controls[2]));
			this.TextBox14 = ((DataDynamics.ActiveReports.TextBox) (this.Detail.Controls[3]));
			this.pupilref1 = ((DataDynamics.ActiveReports.TextBox) (this.Detail.Controls[4]));
			this.pupilref4 = ((DataDynamics.ActiveReports.TextBox) (this.Detail.Controls[5]));
			this.GroupFooter2 = ((DataDynamics.ActiveReports.GroupFooter) (this.Sections["GroupFooter2"]));
			this.groupChargeCodeTypeTotal = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter2.Controls[0]));
			this.totalWording = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter2.Controls[1]));
			this.GroupFooter1 = ((DataDynamics.ActiveReports.GroupFooter) (this.Sections["GroupFooter1"]));
			this.textBoxNetTotal = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[0]));
			this.textBoxTotalDue = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[1]));
			this.textBoxVATTotal = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[2]));
			this.chargedate1 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[3]));
			this.chargedate2 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[4]));
			this.chargedate3 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[5]));
			this.chargedate4 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[6]));
			this.chargedate5 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[7]));
			this.chargedate6 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[8]));
			this.vatamount1 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[9]));
			this.pupilref6 = ((DataDynamics.ActiveReports.TextBox) (this.GroupFooter1.Controls[10]));
			this.PageFooter = ((DataDynamics.ActiveReports.PageFooter) (this.Sections["PageFooter"]));
			this.DataInitialize += new System.EventHandler(this.ActiveReportCopyBills_DataInitialize);
			this.FetchData += new DataDynamics.ActiveReports.ActiveReport.FetchEventHandler(this.ActiveReportCopyBills_FetchData);
			this.GroupFooter1.Format += new System.EventHandler(this.GroupFooter1_Format);
			this.GroupFooter1.AfterPrint += new System.EventHandler(this.GroupFooter1_AfterPrint);
			this.Detail.AfterPrint += new System.EventHandler(this.Detail_AfterPrint);
		}

        #endregion
    }
}
