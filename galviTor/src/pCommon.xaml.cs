using System.Windows.Controls;
using sybeTec_Classes;

namespace galviTor
{
    /// <summary>
    /// Логика взаимодействия для pCommon.xaml
    /// </summary>
    public partial class pCommon : Page
    {
        private cBotParams BotParams;

        public pCommon(cBotParams pBotParams)
        {
            InitializeComponent();
            BotParams = pBotParams;
            this.DataContext = BotParams;
        }
    }
}
