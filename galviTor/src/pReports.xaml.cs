/*
 * A WPF page for editing the report list held in a shared cBotParams object. The constructor binds
 * the report list to ReportsCol and the info-base combo to InfoBasesCol, then selects the first
 * report. The handlers work on those same collections: they add reports, delete them after a
 * confirmation, and show or hide detail rows by report type. They also match the chosen info base
 * by UID and refuse logdb bases. A test button runs clsStat.CreateRep for a yesterday-to-today
 * range as the configured test user and opens the file it produces.
 */
using sybeTec_Classes;
using System;
using System.Linq;
using System.Windows.Controls;

namespace galviTor
{

    /// <summary>
    /// Логика взаимодействия для pReports.xaml
    /// </summary>
    public partial class pReports : Page
    {

        /// <summary>
        /// The settings object passed in by the caller. Every add, delete or edit on this page
        /// changes its collections directly; nothing is copied or saved here.
        /// </summary>
        private cBotParams BotParams;

        public pReports(cBotParams pBotParams)
        {
            this.InitializeComponent();

            this.BotParams = pBotParams;
            // Setting DataContext lets XAML bindings without an explicit source resolve against
            // the shared settings.
            this.DataContext = BotParams;

            this.lbReports.ItemsSource = this.BotParams.ReportsCol;
            this.cbRepInfoBase.ItemsSource = this.BotParams.InfoBasesCol;

            // Preselecting the first report keeps the detail panel from opening blank. If the
            // collection is empty, nothing is selected.
            if (this.BotParams.ReportsCol.Count > 0)
                this.lbReports.SelectedItem = this.BotParams.ReportsCol[0];

        }

        /// <summary>
        /// Shows only the grid rows that suit the selected report's type. Period hides row 8 and
        /// shows rows 9 and 10, Date does the reverse, and any other type hides all three. Height 0
        /// collapses a row; Auto sizes it to its content.
        /// </summary>
        private void cbRepReportType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lbReports.SelectedItem == null) return;

            switch ((this.lbReports.SelectedItem as cRep).ReportType)
            {
                case eReportTypes.Period:
                    this.rep_row8.Height = new System.Windows.GridLength(0);
                    this.rep_row9.Height = System.Windows.GridLength.Auto;
                    this.rep_row10.Height = System.Windows.GridLength.Auto;
                    break;
                case eReportTypes.Date:
                    this.rep_row8.Height = System.Windows.GridLength.Auto;
                    this.rep_row9.Height = new System.Windows.GridLength(0);
                    this.rep_row10.Height = new System.Windows.GridLength(0);
                    break;
                default:
                    this.rep_row8.Height = new System.Windows.GridLength(0);
                    this.rep_row9.Height = new System.Windows.GridLength(0);
                    this.rep_row10.Height = new System.Windows.GridLength(0);
                    break;
            }

        }

        private void miReportDel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lbReports.SelectedItem == null) return;

            // Removes the selected report only if the user answers Yes.
            if (System.Windows.MessageBox.Show(string.Format("Вы действительно хотите удалить отчет {0}?", (this.lbReports.SelectedItem as cRep).Name),"Удаление",System.Windows.MessageBoxButton.YesNo,System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                this.BotParams.ReportsCol.Remove((cRep)this.lbReports.SelectedItem);
        }

        private void miReportCreate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new report starts with these defaults, including the schema name
            // ОсновнаяСхемаКомпоновкиДанных, and is appended to the end of the list.
            this.BotParams.ReportsCol.Add(new cRep { Name = "Новый отчет", Descr = "", SKDName = "ОсновнаяСхемаКомпоновкиДанных", Roles = ""});
        }

        /// <summary>
        /// Re-resolves rep.InfoBase from InfoBaseUID by matching UID in InfoBasesCol, so a UID with
        /// no match leaves InfoBase null. Nothing happens while both values are unset.
        /// </summary>
        private void cbRepInfoBase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            cRep rep = (cRep)this.lbReports.SelectedItem;

            if (rep == null) return;

            if ((rep.InfoBase != null) || (rep.InfoBaseUID != System.Guid.Empty))
            {

                rep.InfoBase = this.BotParams.InfoBasesCol.FirstOrDefault(ib => ib.UID == rep.InfoBaseUID);

                // A logdb base cannot produce reports. The user is warned, and both the object and
                // its UID are cleared so the report stays without a base.
                if (rep.InfoBase?.IBType == eIBTypes.logdb)
                {
                    System.Windows.MessageBox.Show("Выбрана не корректная база. Отчеты формируются только в базах 1с!");
                    rep.InfoBase = null;
                    rep.InfoBaseUID = System.Guid.Empty;
                }

            }

        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {

            // Starts a process for the link's absolute URI. Setting Handled stops the routed event
            // from going any further.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;

        }

        private void btnProcReport_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // The report comes from the clicked button's DataContext, not from the list selection,
            // so the row the button belongs to is the one that runs.
            cRep rep = (cRep)((Button)sender).DataContext;

            string pFilePath;
            string pFileName;
            string pFileFullName;

            if (rep != null)
            {

                string pError = "";
                // IndexOf returns -1 when the report is not in ReportsCol.
                int RepIdx = this.BotParams.ReportsCol.IndexOf(rep);
                // Builds the same parameter array a request text would produce after splitting on
                // '#'. For index 2 it becomes {"RE", "2", yesterday, today}, with both dates in
                // yyyyMMdd form.
                string[] ParamArray = String.Format("RE#{0}#{1}#{2}", RepIdx, System.DateTime.Now.AddDays(-1).ToString("yyyyMMdd"), DateTime.Now.ToString("yyyyMMdd")).Split('#');

                // The test user is the one whose id equals TestUserID, or null if there is none.
                // CreateRep fills the three path outputs and pError and returns success.
                var Result = clsStat.CreateRep(out pFilePath, out pFileName, out pFileFullName, rep, ParamArray, this.BotParams.UsersCol.FirstOrDefault(u => u.id == this.BotParams.TestUserID), RepIdx, out pError, this.BotParams);

                string State = "";

                if (Result)
                {
                    State = "сформирован";
                    // On success, opens the generated file by its full path.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pFileFullName));
                }
                else
                {
                    State = "НЕ сформирован";
                }

                // Shows the report name, its state, and on a new line any error text.
                System.Windows.MessageBox.Show(string.Format("Отчет {0} {1}{2}{3}", rep.Name, State, System.Environment.NewLine, pError), "Тест");

            }

        }

    }
}
