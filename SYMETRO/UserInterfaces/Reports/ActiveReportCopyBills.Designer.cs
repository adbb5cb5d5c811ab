namespace SYMETRO.UserInterfaces.Reports
{
    partial class ActiveReportCopyBills
    {
        private DataDynamics.ActiveReports.PageHeader PageHeader;
        private DataDynamics.ActiveReports.Label labelYear;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader1;
        private DataDynamics.ActiveReports.TextBox copypayer1;
        private DataDynamics.ActiveReports.TextBox TextBox15;
        private DataDynamics.ActiveReports.TextBox pupilname1;
        private DataDynamics.ActiveReports.TextBox billdate1;
        private DataDynamics.ActiveReports.TextBox billno2;
        private DataDynamics.ActiveReports.TextBox term2;
        private DataDynamics.ActiveReports.TextBox pupilref5;
        private DataDynamics.ActiveReports.TextBox girono1;
        private DataDynamics.ActiveReports.GroupHeader GroupHeader2;
        private DataDynamics.ActiveReports.Detail Detail;
        private DataDynamics.ActiveReports.TextBox textBoxPupilRef;
        private DataDynamics.ActiveReports.TextBox textBoxYear;
        private DataDynamics.ActiveReports.TextBox textBoxChargeDate;
        private DataDynamics.ActiveReports.TextBox TextBox14;
        private DataDynamics.ActiveReports.TextBox pupilref1;
        private DataDynamics.ActiveReports.TextBox pupilref4;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter2;
        private DataDynamics.ActiveReports.TextBox groupChargeCodeTypeTotal;
        private DataDynamics.ActiveReports.TextBox totalWording;
        private DataDynamics.ActiveReports.GroupFooter GroupFooter1;
        private DataDynamics.ActiveReports.TextBox textBoxNetTotal;
        private DataDynamics.ActiveReports.TextBox textBoxTotalDue;
        private DataDynamics.ActiveReports.TextBox textBoxVATTotal;
        private DataDynamics.ActiveReports.TextBox chargedate1;
        private DataDynamics.ActiveReports.TextBox chargedate2;
        private DataDynamics.ActiveReports.TextBox chargedate3;
        private DataDynamics.ActiveReports.TextBox chargedate4;
        private DataDynamics.ActiveReports.TextBox chargedate5;
        private DataDynamics.ActiveReports.TextBox chargedate6;
        private DataDynamics.ActiveReports.TextBox vatamount1;
        private DataDynamics.ActiveReports.TextBox pupilref6;
        private DataDynamics.ActiveReports.PageFooter PageFooter;
    }
}
