/*
 * Edits the list of connection entries held in the shared cBotParams. The page binds its list box
 * to InfoBasesCol and lets the user add, delete, check and edit entries in place. FillInfoBases
 * reads the ibases.v8i file from the user's roaming application-data folder and splits it into
 * bracketed sections. For each section it either updates the entry whose UID matches the section
 * ID or appends a new one, so repeated imports don't duplicate entries. The layout of the detail
 * grid follows the selected entry's IBType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using sybeTec_Classes;

namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для pInfoBases.xaml
    /// </summary>
    public partial class pInfoBases : Page
    {
        /// <summary>
        /// Shared settings object passed in by the caller; this page changes the contents of its
        /// InfoBasesCol but never replaces the collection itself.
        /// </summary>
        private cBotParams BotParams;
        public pInfoBases(cBotParams pBotParams)
        {
            InitializeComponent();
            BotParams = pBotParams;
            this.DataContext = BotParams;
            lbInfoBases.ItemsSource = BotParams.InfoBasesCol;
            if (BotParams.InfoBasesCol.Count > 0)
            {
                // Preselects the first entry so the detail fields show something; with an empty
                // list nothing is selected, and the handlers below then return early.
                lbInfoBases.SelectedItem = BotParams.InfoBasesCol[0];
            }

        }

        private void miInfoBaseDel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a selection, and the entry is removed only after the user
            // answers Yes.
            if(lbInfoBases.SelectedItem == null){ return; }
            if (MessageBox.Show(
                String.Format("Вы действительно хотите удалить информационную базу {0}?",
                (lbInfoBases.SelectedItem as cInfoBase).Name),
                "Удаление",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                BotParams.InfoBasesCol.Remove((cInfoBase)lbInfoBases.SelectedItem);
            }
        }

        private void miInfoBaseCreate_Click(object sender, RoutedEventArgs e)
        {
            // New entries start as version 8.3 with the matching COM connector name; the user
            // fills in the rest in the detail fields.
            BotParams.InfoBasesCol.Add(new cInfoBase()
            {
                Name = " Новая инф. база",
                Version = eVersions.V83,
                AddInName = "V83.COMConnector",
            });
        }

        private void miInfoBaseFill_Click(object sender, RoutedEventArgs e)
        {
            // Starting from No means a non-empty list is imported into only after the user
            // confirms; an empty list is filled without asking.
            var result = MessageBoxResult.No;
            if (BotParams.InfoBasesCol.Count != 0 )
            {
                result = MessageBox.Show(
                    "Список баз не пуст, базы загруженные из файла ibases.v8i будут обновлены. Продолжить заполнение",
                    "Заполнение информационных баз",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
            }
            if (result == MessageBoxResult.Yes || BotParams.InfoBasesCol.Count == 0)
            { 
              FillInfoBases();
            }
        }

        public void FillInfoBases()
        {
            // читаем список баз с помощью файла ibases.v8i (аналогично 1С Бухгалетрии)
            // каждая строка заканчивается \r
            // формат строк, SrvName и IBName должно быть одна строка, так в оригинальном файле
            // [name]
            // Connect=File="LocalPath";
            // ID=Guid.NewGuid(); 
            //
            // или
            // [name]
            // Connect=Srvr="SrvName";Ref="IBName";
            // ID=Guid.NewGuid();
            // OrderInList=1
            // OrderInTree=1
            // External=0
            // ClientConnectionSpeed=Normal
            // App=Auto
            // WA=1
            // Version=8.2
                string FilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\1C\1CEStart\ibases.V8I";
                if (!File.Exists(FilePath))
                {
                    MessageBox.Show(String.Format("Не найден файл {0}", FilePath), "Заполнение информационных баз",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // When the file opens with '[', removing that character keeps Split('[') from
                // yielding an empty first element, so each element begins with a section name
                // followed by ']'.
                string[] Sections = File.ReadAllText(FilePath).Remove(0, 1).Split('[');
                foreach (string Section in Sections)
                {
                    int i = Section.IndexOf("]");
                    // The name is the text before the first ']', e.g. "Accounting]\r\nConnect=..."
                    // gives "Accounting".
                    string Name = Section.Substring(0, i);

                    string s;
                    int l1, l2, i1;
                    s = "Connect=";
                    l1 = Section.IndexOf(s);
                    // Sections without a Connect line, and sections containing Connect=ws, are
                    // skipped entirely.
                    if (l1 != -1 && !Section.Contains("Connect=ws"))
                    {
                        // Each value runs from just after its key up to the next '\r', so every
                        // line has to end with that character.
                        i1 = Section.IndexOf('\r', l1 + s.Length);
                        l2 = l1 + s.Length;
                        string Connect = Section.Substring(l2, i1 - l2);
                        s = "ID=";
                        l1 = Section.IndexOf(s);
                        i1 = Section.IndexOf('\r', l1 + s.Length);
                        l2 = l1 + s.Length;
                        string StrUID = Section.Substring(l2, i1 - l2);
                        // new Guid throws FormatException when the ID text is not in a GUID
                        // format.
                        Guid uid = new Guid(StrUID);
                        // Matching on UID makes a repeated import update the existing entry rather
                        // than add a copy; UserName, Pwd and Descr of an existing entry are not
                        // touched.
                        cInfoBase InfoBase = BotParams.InfoBasesCol.FirstOrDefault(ib => ib.UID == uid);

                        if (InfoBase == null)
                        {
                            InfoBase = new cInfoBase()
                                        {
                                            Descr = "",
                                            LocalPath = "",
                                            UserName = "",
                                            Pwd = ""
                                        };

                            InfoBase.UID = uid;
                            BotParams.InfoBasesCol.Add(InfoBase);
                        }

                        if (Connect.StartsWith("File="))
                        {
                            // Skips the 6-character File=" prefix and drops the trailing ";:
                            // File="C:\db"; is 13 chars, so Substring(6, 5) gives C:\db.
                            InfoBase.LocalPath = Connect.Substring(6, Connect.Length - 8);
                        }
                        else if (Connect.StartsWith("Srvr="))
                        {
                            int j = Connect.IndexOf(';');
                            // For Srvr="srv";Ref="base"; the first ';' is at j = 10, so
                            // Substring(6, 10 - 7) gives srv.
                            InfoBase.SrvName = Connect.Substring(6, j - 7);
                            // Starts after ;Ref=" at j + 6 and drops the closing ";: with j = 10
                            // and length 22, Substring(16, 22 - 10 - 8) gives base.
                            InfoBase.IBName = Connect.Substring(j + ("Ref=").Length + 2,
                                                                        Connect.Length - j - ("Ref=").Length - 4);
                        }
                        else
                        {
                            continue;
                        }

                        InfoBase.Name = Name;

                        InfoBase.UID = uid;
                        // The type is inferred only from whether LocalPath is non-empty.
                        if (InfoBase.LocalPath != "")
                        {
                            InfoBase.IBType = eIBTypes.local;
                        }
                        else
                        {
                            InfoBase.IBType = eIBTypes.server;
                        }

                        // Any section containing Version=8.2 gets the 8.2 connector; every other
                        // section, including one with no Version line, gets 8.3.
                        if (Section.Contains("Version=8.2"))
                        {
                            InfoBase.AddInName = "V82.COMConnector";
                            InfoBase.Version = eVersions.V82;
                        }
                        else
                        {
                            InfoBase.AddInName = "V83.COMConnector";
                            InfoBase.Version = eVersions.V83;
                        }

                    }
                }

        }

        private void btnCheckCon_Click(object sender, RoutedEventArgs e)
        {
            var InfoBase = (cInfoBase)lbInfoBases.SelectedItem;
            if(InfoBase == null){ return; }
            // A string result is treated as a failed connection, and any other object counts as
            // success.
            object oCom = clsStat.GetComConnection(InfoBase);
            if (oCom is string)
            {
                System.Windows.MessageBox.Show(String.Format("Соединение с ИБ {0} НЕ ВПОЛНЕНО", 
                                               InfoBase.Name),
                                               "Проверка соединения",
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Hand); 
            }
            else
            {
                 System.Windows.MessageBox.Show(String.Format("Соединение с ИБ {0} выполнено УСПЕШНО", 
                                               InfoBase.Name),
                                               "Проверка соединения",
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Asterisk); 
            }
        }

        /// <summary>
        /// PasswordBox.Password cannot be data-bound in WPF, so each change is copied to the
        /// selected entry by hand.
        /// </summary>
        private void pbInfoBasePwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
          if(lbInfoBases.SelectedItem == null){ return; }
          (lbInfoBases.SelectedItem as cInfoBase).Pwd = pbInfoBasePwd.Password;
        }

        private void cbDBType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          if(lbInfoBases.SelectedItem == null){ return; }
          
          // A zero row height collapses that grid row. Server entries hide row 7 and show rows 8
          // and 9, and all other types do the reverse.
          if ((lbInfoBases.SelectedItem as cInfoBase).IBType == eIBTypes.server)
          { ib_row7.Height = new GridLength(0.0);
            ib_row8.Height = GridLength.Auto;
            ib_row9.Height = GridLength.Auto;
          }
          else
          { ib_row7.Height = GridLength.Auto;
            ib_row8.Height = new GridLength(0.0);
            ib_row9.Height = new GridLength(0.0);
          }
          // A logdb entry additionally hides rows 2–5 and 10; any other type shows them again, so
          // switching back restores the layout.
          if ((lbInfoBases.SelectedItem as cInfoBase).IBType == eIBTypes.logdb)
          {  ib_row2.Height = new GridLength(0.0);
             ib_row3.Height = new GridLength(0.0);
             ib_row4.Height = new GridLength(0.0);
             ib_row5.Height = new GridLength(0.0);
             ib_row10.Height = new GridLength(0.0);
          }
          else
          {    ib_row2.Height = GridLength.Auto;
                ib_row3.Height = GridLength.Auto;
                ib_row4.Height = GridLength.Auto;
                ib_row5.Height = GridLength.Auto;
                ib_row10.Height = GridLength.Auto;
          }
 
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's default handler; marking the event handled stops
            // the page from navigating to it itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
