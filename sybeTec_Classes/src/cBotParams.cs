using sybeTec_Classes.lic;
using System;
using System.Collections.ObjectModel;

namespace sybeTec_Classes
{
    [Serializable]
    public class cBotParams
    {
        /// <summary>
        /// Владелец параметров (как правило, объект кода окружения, в котором работает бот)
        /// </summary>
        [NonSerialized]
        public object BotOwner;

        [NonSerialized]
        public cLic Lic;

        [NonSerialized]
        public string ParamsPath;

        public string Name { get; set; }

        public string Token { get; set; }

        public bool LogReportsProc { get; set; }

        public bool LogEvents { get; set; }

        public int CountButtonsInRow { get; set; }

        /// <summary>
        /// id пользователя, от имени которого формируется тестовый отчет
        /// </summary>
        public Int64 TestUserID { get; set; }

        /// <summary>
        /// Данные пользователя лицензии
        /// </summary>
        public cUserInfo UserInfo { get; set; }

        /// <summary>
        /// Ключ лицензии
        /// </summary>
        public string Key { get; set; }

        public ObservableCollection<cRep> ReportsCol { get; set; }

        public ObservableCollection<cTUser> UsersCol { get; set; }

        public ObservableCollection<cInfoBase> InfoBasesCol { get; set; }

        public ObservableCollection<cReq> RequestsCol { get; set; }
       
        public ObservableCollection<cTask> TasksCol { get; set; }
    }
}
