/*
 * A WPF page for editing scheduled tasks in the shared cBotParams. The list is bound to TasksCol
 * and the first task is selected. Choosing an action type points the action combo at either the
 * report collection or the query collection. Choosing an action then resolves the task's
 * ActionObject by matching ActionUID against that same collection. The two handlers must agree on
 * the type-to-collection mapping; otherwise the combo would show one list while the object is
 * looked up in another.
 */
using sybeTec_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;


namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для pTasks.xaml
    /// </summary>
    public partial class pTasks : Page
    {

        private cBotParams BotParams;

        /// <summary>
        /// Binds the page and the task list to the shared settings and selects the first task, if
        /// there is one.
        /// </summary>
        public pTasks(cBotParams pBotParams)
        {
            this.InitializeComponent();

            this.BotParams = pBotParams;
            this.DataContext = BotParams;

            this.lbTasks.ItemsSource = this.BotParams.TasksCol;

            if (this.BotParams.TasksCol.Count > 0)
                this.lbTasks.SelectedItem = this.BotParams.TasksCol[0];

        }

        private void miTaskDel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lbTasks.SelectedItem == null) return;

            // Deletes the selected task only after a Yes answer.
            if (System.Windows.MessageBox.Show(string.Format("Вы действительно хотите удалить задачу {0}?", (this.lbTasks.SelectedItem as cTask).Name), "Удаление", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                this.BotParams.TasksCol.Remove((cTask)this.lbTasks.SelectedItem);
        }

        private void miTaskCreate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new task has only a name; its action type and object are set later through the
            // combos.
            this.BotParams.TasksCol.Add(new cTask { Name = "Новая задача"});
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI and marks the routed event handled.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Switches the action combo's items to match the selected task's ActionType. Any other
        /// type empties the combo by setting its source to null.
        /// </summary>
        private void cbTaskActionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lbTasks.SelectedItem == null) return;

            switch ((this.lbTasks.SelectedItem as cTask).ActionType)
            {
                case eTaskActionType.ProcReport:
                    cbTaskAction.ItemsSource = this.BotParams.ReportsCol;
                    break;
                case eTaskActionType.ProcRequest:
                    cbTaskAction.ItemsSource = this.BotParams.RequestsCol;
                    break;
                default:
                    cbTaskAction.ItemsSource = null;
                    break;
            }

        }

        /// <summary>
        /// Resolves ActionObject from ActionUID in the collection that matches the type. If no UID
        /// matches, or the type has no collection, the result is null.
        /// </summary>
        private void cbTaskAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            cTask pTask = (cTask)this.lbTasks.SelectedItem;

            if (pTask == null) return;

            switch (pTask.ActionType)
            {
                case eTaskActionType.ProcReport:
                    pTask.ActionObject = this.BotParams.ReportsCol.FirstOrDefault(r => r.UID == pTask.ActionUID);
                    break;
                case eTaskActionType.ProcRequest:
                    pTask.ActionObject = this.BotParams.RequestsCol.FirstOrDefault(r => r.UID == pTask.ActionUID);
                    break;
                default:
                    pTask.ActionObject = null;
                    break;
            }


        }

    }
}
