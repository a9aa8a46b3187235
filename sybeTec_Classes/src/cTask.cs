using System;
using System.Collections.ObjectModel;

namespace sybeTec_Classes
{
    /// <summary>Задание</summary>
    [Serializable]
    public class cTask
    {
        #region Свойства
        [NonSerialized]
        public cReqParams ProcParams;
        [NonSerialized]
        public Object ActionObject;

        /// <summary>UID</summary>
        public Guid UID { set; get; }
        /// <summary>Имя</summary>
        public string Name { set; get; }
        /// <summary>Описание</summary>
        public string Descr { set; get; }
        /// <summary>Вкл/Выкл</summary>
        public bool IsActive { set; get; }
        /// <summary> 0-пн 1-вт 2-ср 3-чт 4-пт 5-сб 6-вс </summary>
        public ObservableCollection<bool> WeekShedule { set; get; }
        /// <summary> Время запуска </summary>
        public TimeSpan tsStart { set; get; }
        /// <summary> Время окончания </summary>
        public TimeSpan tsEnd { set; get; }
        /// <summary> Интервал повторения в минутах </summary>
        public int interval { set; get; }
        /// <summary> Тип задания </summary>
        public eTaskActionType ActionType { set; get; }
        /// <summary> UID задания </summary>
        public Guid ActionUID { set; get; }
        /// <summary> Права рассылки отчета </summary>
        public string MailingRoles { set; get; }
        #endregion
        #region Функции


        public cTask()
        {
            UID = Guid.NewGuid();
            //Создаем список для выбора дней недели
            WeekShedule = new ObservableCollection<bool>();
            for (int i = 0; i < 7; i++)
            {
                WeekShedule.Add(false);
            }
            tsStart = new TimeSpan();
            tsEnd = new TimeSpan(23, 59, 59);
            ProcParams = new cReqParams() { ProcDate = DateTime.Now, ResultArgs = new object[10] };

        }


        #endregion

    }
}
