using System;

namespace sybeTec_Classes
{
    /// <summary>Пользователь</summary>
    [Serializable]
    public class cTUser
    {
        #region Свойства

        /// <summary>ID объекта</summary>
        public Int64 id { set; get; }
        /// <summary> Имя </summary>
        public string Name { set; get; }
        /// <summary> Роли </summary>
        public string Roles { set; get; }
        /// <summary> Предпочтительный формат вывода результата </summary>
        public eReportOutputTypes ReportOutputType { set; get; }


        #endregion
    }
}
