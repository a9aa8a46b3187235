/*
 * Builds a licence request from the owner details in the shared cBotParams and the machine's
 * hardware ID, then lets the user copy it or send it by e-mail. The request is serialized,
 * compressed and Base64-encoded, so it stays plain text that survives the clipboard and a mail
 * body. A key typed or pasted back is stored in BotParams.Key, and the main window re-checks the
 * licence on every change.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using sybeTec_Classes;
using sybeTec_Classes.lic;

namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для pLic.xaml
    /// </summary>
    public partial class pLic : Page
    {
        private cBotParams BotParams;
        public pLic(cBotParams pBotParams)
        {
            InitializeComponent();
            this.BotParams = pBotParams;
            this.DataContext = BotParams;
        }

        /// <summary>
        /// Returns an empty string after showing a message when the name or e-mail is missing;
        /// callers treat "" as meaning no request was built.
        /// </summary>
        private string GetLicRequest()
        {
            if (BotParams.UserInfo.Name == "" || BotParams.UserInfo.Name == null)
            {
                MessageBox.Show("Необходимо заполнить имя владельца лицензии");
                return "";
            }
            if (BotParams.UserInfo.Email == "" || BotParams.UserInfo.Email == null)
            {
                MessageBox.Show("Необходимо заполнить email");
                return "";
            }

            byte[] HWID = clsStat.GetHWID();
            cUserInfo UserInfo = new cUserInfo()
            {
                Name = BotParams.UserInfo.Name,
                Company = BotParams.UserInfo.Company,
                Email = BotParams.UserInfo.Email,
                Tel = BotParams.UserInfo.Tel
            };

            // The hardware ID is sent as the request's public key.
            byte[] PublicKey = HWID;

            cLicRequest LicRequest = new cLicRequest()
            {
                LicProg = eLicProgs.sybeTec,
                        PublicKey = PublicKey,
                        RequestDate = System.DateTime.Now,
                        UserInfo = UserInfo
            };

            // Serialize, then compress, then Base64, so whoever reads the request must reverse
            // these steps in the opposite order.
            string ret = Convert.ToBase64String(clsStat.Compress(clsStat.Serialize2(LicRequest)));
            return ret;
        }

        private void tbLicOwner_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void btnGetSerialNum_Click(object sender, RoutedEventArgs e)
        {
            tbLicSerial.Text = GetLicRequest();
        }

        private void tbLicKey_TextChanged(object sender, TextChangedEventArgs e)
        {
          // Assumes the application's main window is a wMain. Every edit, including each
          // keystroke, stores the key and triggers RefreshLic.
          wMain mainWnd = (wMain)System.Windows.Application.Current.MainWindow;
          BotParams.Key = tbLicKey.Text;
          mainWnd.RefreshLic();
        }

        private void btnCopyToBuf_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(tbLicSerial.Text);
        }

        private void btnCopyFromBuf_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises tbLicKey_TextChanged, so pasting a key applies it at once.
            tbLicKey.Text = Clipboard.GetText();
        }

        private void btnGetSerialNumAndPost_Click(object sender, RoutedEventArgs e)
        {
            tbLicSerial.Text = GetLicRequest();
            if (tbLicSerial.Text != "")
            {
                // The serial is wrapped in two line breaks on each side of the mail body; the
                // subject uses %20 for spaces inside the mailto link.
                var msg = String.Format("Запрос лицензии: {0}{0}{1}{0}{0}", Environment.NewLine, tbLicSerial.Text);
                Process.Start(String.Format("mailto:license@vendor.example?subject=Бот%20{0}%20лицензия&body={1}",BotParams.Name,msg));
            }
           
        }

        private void tbLicSerial_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).CaptureMouse();
        }

        private void tbLicSerial_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
           ((TextBox)sender).SelectAll();
        }

        private void tbLicSerial_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
