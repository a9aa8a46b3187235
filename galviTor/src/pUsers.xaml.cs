/*
 * A WPF page that edits the user list in the shared cBotParams. It binds the list to UsersCol,
 * selects the first user, adds new users with an empty role string, and deletes users after a
 * confirmation.
 */
using sybeTec_Classes;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для pUsers.xaml
    /// </summary>
    public partial class pUsers : Page
    {

        private cBotParams BotParams;

        public pUsers(cBotParams pBotParams)
        {
            this.InitializeComponent();

            this.BotParams = pBotParams;
            this.DataContext = BotParams;

            // The list shows UsersCol itself, so additions and removals appear in it without
            // rebinding.
            this.lbUsers.ItemsSource = this.BotParams.UsersCol;

            if (this.BotParams.UsersCol.Count > 0)
                this.lbUsers.SelectedItem = this.BotParams.UsersCol[0];

        }

        private void miUserDel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lbUsers.SelectedItem == null) return;

            // Removes the selected user only if the user answers Yes.
            if (System.Windows.MessageBox.Show(string.Format("Вы действительно хотите удалить пользователя {0}?", (this.lbUsers.SelectedItem as cTUser).Name), "Удаление", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                this.BotParams.UsersCol.Remove((cTUser)lbUsers.SelectedItem);
        }

        private void miUserCreate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A new user starts with a default name and no roles.
            this.BotParams.UsersCol.Add(new cTUser { Name = "Новый пользователь", Roles = "" });
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI and marks the routed event handled.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

    }
}
