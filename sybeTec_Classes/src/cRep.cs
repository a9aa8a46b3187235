using System;

namespace sybeTec_Classes
{
    /// <summary>Отчет</summary>
    [Serializable]
    public class cRep
    {
        #region Свойства

        [NonSerialized]
        public cInfoBase InfoBase;

        /// <summary>UID объекта</summary>
        public Guid UID { set; get; }
        /// <summary>Наименование объекта</summary>
        public string Name { set; get; }
        /// <summary>Комментарий к объекту</summary>
        public string Descr { set; get; }
        /// <summary>Имя файла подключения</summary>
        public string NameConf { set; get; }
        /// <summary>Права для просмотра/выполнения отчета(через |) ()</summary>
        public string Roles { set; get; }
        /// <summary>UID подключения к которому привязан отчет</summary>
        public Guid InfoBaseUID { set; get; }
        /// <summary>Имя файла настроек СКД</summary>
        public string SKDSettingsFileName { set; get; }
        /// <summary>Имя макета СКД</summary>
        public string SKDName { set; get; }
        /// <summary>Имя параметра даты (для отчетов с отбором на дату)</summary>
        public string ParameterNameDate { set; get; }
        /// <summary>Имя параметра начала периода для отчетов с периодом</summary>
        public string ParameterNamePeriod1 { set; get; }
        /// <summary>Имя параметра окончания периода для отчетов с периодом</summary>
        public string ParameterNamePeriod2 { set; get; }
        /// <summary>Тип отчета 
        /// 0 - Простой отчет - без установки периода</summary>
        public eReportTypes ReportType { set; get; }

        #endregion

        #region Функции

        public cRep()
        {
            UID = Guid.NewGuid();
        }

        
        #endregion
    }
}
