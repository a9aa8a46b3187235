/*
 * Main settings window for a bot. It loads one parameters object from the configured folder and
 * shares it with the window's bindings and with seven page frames. It then offers to fill an empty
 * info-base list and shows licence details derived from the key. Saving writes that same object to
 * a file in the same folder, and closing asks whether to save first.
 */
using System;
using System.IO;
using System.Windows;

using sybeTec_Classes;
using galviTor.Properties;

namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для wMain.xaml
    /// </summary>
    public partial class wMain : Window
    {
        /// <summary>
        /// параметры бота
        /// </summary>
        cBotParams BotParams;

        public wMain()
        {
            InitializeComponent();

            // Parameters are loaded before anything else because the DataContext and every page
            // below take this instance.
            BotParams = clsStat.InitBotParams(Settings.Default.BotParamsPath);
          
            this.DataContext = BotParams;

            // Each page receives the same instance, so edits made on any page land in the object
            // that is saved later.
            frameCommon.Content = new pCommon(BotParams);
            frameInfoBases.Content = new pInfoBases(BotParams);
            frameReports.Content = new pReports(BotParams);
            frameRequests.Content = new pRequests(BotParams);
            frameUsers.Content = new pUsers(BotParams);
            frameLic.Content = new pLic(BotParams);
            frameTasks.Content = new pTasks(BotParams);

            // This must run after the frames are filled, because PrepareParams casts
            // frameInfoBases.Content to pInfoBases and would get null earlier.
            PrepareParams();
            RefreshLic();
        }

        /// <summary>
        /// подготовка параметров к работе
        /// </summary>
        private void PrepareParams()
        {
            // The && short-circuits, so the dialog appears only when the list is empty.
            if (BotParams.InfoBasesCol.Count == 0
                && MessageBox.Show("Список баз пуст. Заполнить из файла ibases?",
                    "Начало", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    (frameInfoBases.Content as pInfoBases).FillInfoBases();
                }

        }

        /// <summary>
        /// обновление отображения лицензии
        /// </summary>
        public void RefreshLic()
        {
            // The licence is recomputed from Key on every call, replacing any earlier value.
            BotParams.Lic = clsStat.KeyToLic(BotParams.Key);
            if (BotParams.Lic != null)
            {
                // For example, ReportCount 5 and RequestCount 10 appear as "5/10" after the SID.
                tbLicInfo.Text = String.Format("{0}, {1}/{2}, до {3}", 
                    BotParams.Lic.SID, BotParams.Lic.ReportCount, BotParams.Lic.RequestCount,
                    BotParams.Lic.EndDate.ToString("dd.MM.yyyy"));
            }
            else
            {
                // A null licence shows fixed fallback text instead of details.
                tbLicInfo.Text = "Свобода 3";
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Parameters are prepared before serializing.
            clsStat.PrepareToSaveParams(BotParams);
            cStat.Serialize(BotParams, Path.Combine(Settings.Default.BotParamsPath, clsStat.ParamsFileName));
        }

        private void btnMail_Click(object sender, RoutedEventArgs e)
        {
            // Opens the default mail handler with the bot name in the subject and an empty body.
            System.Diagnostics.Process.Start(String.Format(
                "mailto:support@robot-helper.example?subject=Бот-{0}&amp;body={1}", BotParams.Name, "")
                );
        }

        private void btnSite_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://robot-helper.example");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(
                String.Format("Сохранить изменения настроек {0}?", BotParams.Name), "Закрытие"
                , MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            if(result == MessageBoxResult.Yes)
            {
                // The event args are passed as null, which btnSave_Click never reads.
                btnSave_Click(sender, null);
            }
            else
                if (result == MessageBoxResult.Cancel)
                {
                    // Cancel keeps the window open; No closes without saving.
                    e.Cancel = true;
                }
        }
    }
}
