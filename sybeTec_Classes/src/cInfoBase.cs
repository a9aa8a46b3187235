using System;

namespace sybeTec_Classes
{
    /// <summary>
    /// Параметры инф базы для 1С
    /// </summary>
    [Serializable]
    public class cInfoBase
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public cInfoBase()
        {
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// UID объекта
        /// </summary>
        public Guid UID { get; set; }

        /// <summary>
        /// Отображаемое имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Descr { get; set; }

        /// <summary>
        /// Имя пользователя для работы с инф базой
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Пароль пользователя для работы с инф базой
        /// </summary>
        public string Pwd { get; set; }

        /// <summary>
        /// Версия 1С - перечисление eVersions
        /// </summary>
        public eVersions Version { get; set; }

        /// <summary>
        /// Локальный путь к 1С
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// Имя внешнего компонента для обработки
        /// </summary>
        public string AddInName { get; set; }
        /// <summary>
        /// имя сервера 1С
        /// </summary>
        public string SrvName { get; set; }

        /// <summary>
        /// Имя информационной базы
        /// </summary>
        public string IBName { get; set; }

        /// <summary>
        /// Тип информационной базы 1С - перечисление eIBTypes
        /// </summary>
        public eIBTypes IBType { get; set; }

        /// <summary>
        /// Перегрузка метода ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
