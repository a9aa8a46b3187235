/*
 * A WPF page for editing the query ("выборка") list in the shared cBotParams. It binds the list to
 * RequestsCol and the info-base combo to InfoBasesCol, and selects the first entry. Picking a base
 * updates a hint that says whether the query text uses SQLite or 1C syntax. The test button sends
 * the selected query to the logdb or the 1C executor and formats the values it returns with the
 * query's templates. On a non-empty result it also saves those values to a file, then shows the
 * outcome in a message box.
 */
using sybeTec_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для pRequests.xaml
    /// </summary>
    public partial class pRequests : Page
    {

        /// <summary>
        /// The shared settings object; edits go straight into its RequestsCol.
        /// </summary>
        private cBotParams BotParams;

        public pRequests(cBotParams pBotParams)
        {
            this.InitializeComponent();

            this.BotParams = pBotParams;
            this.DataContext = BotParams;

            this.lbRequests.ItemsSource = this.BotParams.RequestsCol;
            this.cbReqInfoBase.ItemsSource = this.BotParams.InfoBasesCol;

            // Selects the first query when there is one so the editor is populated.
            if (this.BotParams.RequestsCol.Count > 0)
                this.lbRequests.SelectedItem = this.BotParams.RequestsCol[0];

        }

        private void miRequestDel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lbRequests.SelectedItem == null) return;

            // Deletes the selected query only after a Yes answer.
            if (System.Windows.MessageBox.Show(string.Format("Вы действительно хотите удалить запрос {0}?", (this.lbRequests.SelectedItem as cReq).Name), "Удаление", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                this.BotParams.RequestsCol.Remove((cReq)this.lbRequests.SelectedItem);
        }

        private void miRequestCreate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new query starts with empty templates and the text "select 1".
            this.BotParams.RequestsCol.Add(new cReq { Name = "Новая выборка", Roles = "", ResultTemplate = "", EmptyResultTemplate = "", QueryText = "select 1" });
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void cbReqInfoBase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            cReq req = (cReq)this.lbRequests.SelectedItem;

            if (req != null)
            {

                if ((req.InfoBase != null) || (req.InfoBaseUID != System.Guid.Empty))
                {

                    // Re-resolves InfoBase by UID. With no match it becomes null, which falls into
                    // the 1C branch below.
                    req.InfoBase = this.BotParams.InfoBasesCol.FirstOrDefault(ib => ib.UID == req.InfoBaseUID);

                    // Only logdb bases get the SQLite hint; every other case, including no base,
                    // shows 1C syntax.
                    if (req.InfoBase?.IBType == eIBTypes.logdb)
                    {
                        tblockSyntax.Text = "синтаксис SQLite";
                    }
                    else
                    {
                        tblockSyntax.Text = "синтаксис 1С";
                    }

                }

            }

        }

        private void btnProcRequest_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // Unlike the report page, this runs the item selected in the list, not the button's
            // DataContext.
            cReq req = (cReq)this.lbRequests.SelectedItem;
            object[] Vals = null;
            bool pIsEmpty = false;
            bool Result = false;
            string pError = "";

            if (req == null) return;

            // A logdb base routes to the SQLite executor. Any other base, or none at all, goes to
            // the 1C executor.
            if (req.InfoBase?.IBType == eIBTypes.logdb)
            {
                Result = clsStat.ProcessRequestToLGD(out Vals, req, out pError, out pIsEmpty);
            }
            else
            {
                Result = clsStat.ProcessRequestTo1CD(out Vals, req, out pError, out pIsEmpty);
            }

            string State = "";
            var data = "";

            if (Result)
            {

                try
                {
                    // An empty result uses EmptyResultTemplate when it has been filled in. It is
                    // formatted with no arguments, so a placeholder such as {0} raises
                    // FormatException, which is caught below.
                    if (pIsEmpty && req.EmptyResultTemplate != string.Empty)
                    {
                        data = String.Format(req.EmptyResultTemplate);
                    }
                    else if (pIsEmpty)
                    {
                        data = "Данных нет, пользователь не будет информирован";
                    }
                    else
                    {
                        // Before formatting, the run time and returned values are stored in
                        // ProcParams. ProcParams is written to ParamsPath + "ProcParams\" + UID,
                        // so the file is written even if the template then fails to format.
                        req.ProcParams.ProcDate = System.DateTime.Now;
                        req.ProcParams.ResultArgs = Vals;
                        clsStat.Serialize(req.ProcParams, string.Format("{0}ProcParams\\{1}", this.BotParams.ParamsPath, req.UID));
                        // Vals is passed as the whole argument array: values {5, "x"} with the
                        // template "{0} шт, {1}" give "5 шт, x".
                        data = string.Format(req.ResultTemplate, Vals);
                    }
                }
                catch (FormatException ex)
                {
                    State = "НЕ выполнена";
                    data = ex.Message;
                }

            }
            else
            {
                State = "НЕ выполнена";
                data = pError;
            }

            System.Windows.MessageBox.Show(string.Format("Выборка {0} {1}{2}{3}", req.Name, State, System.Environment.NewLine, data), "Тест");

        }

    }
}
