using System;

namespace sybeTec_Classes.lic
{
    /// <summary>Лицензия, восстановленная из ключа (clsStat.KeyToLic)</summary>
    [Serializable]
    public class cLic
    {
        /// <summary>Идентификатор лицензии</summary>
        public string SID { set; get; }
        /// <summary>Количество доступных отчетов</summary>
        public int ReportCount { set; get; }
        /// <summary>Количество доступных выборок</summary>
        public int RequestCount { set; get; }
        /// <summary>Дата окончания</summary>
        public DateTime EndDate { set; get; }
    }
}
