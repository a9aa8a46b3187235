using System;
using System.ComponentModel;

namespace sybeTec_Classes
{
    ///До 64 значений, главное не менять последовательность
    /// <summary>Версии платформы</summary>
    public enum eVersions : byte
    {
        [Description("8.2")]
        V82,
        [Description("8.3")]
        V83
    }

    /// <summary>Типы информационных баз</summary>
    public enum eIBTypes : byte
    {
        [Description("Файловая")]
        local = 0,   // Файловая
        [Description("Серверная")]
        server = 1,  // Серверная
        [Description("Логи")]
        logdb = 2   // Хранилище данных
    }

    /// <summary>Номер поля результата запроса</summary>
    public enum eReqFieldNum : byte
    {
        [Description("Не выбрано")]
        Empty = 0,  // не выбрано
        [Description("Поле 0")]
        Field0 = 1,    // Поле 0
        [Description("Поле 1")]
        Field1 = 2,    // Поле 1
        [Description("Поле 2")]
        Field2 = 3,    // Поле 2
        [Description("Поле 3")]
        Field3 = 4,    // Поле 3
        [Description("Поле 4")]
        Field4 = 5,    // Поле 4
        [Description("Поле 5")]
        Field5 = 6,    // Поле 5
        [Description("Поле 6")]
        Field6 = 7,    // Поле 6
        [Description("Поле 7")]
        Field7 = 8,    // Поле 7
        [Description("Поле 8")]
        Field8 = 9,    // Поле 8
        [Description("Поле 9")]
        Field9 = 10    // Поле 9
    }

    [Flags]
    /// <summary>Типы отчетов</summary>
    public enum eReportTypes : byte
    {
        [Description("Простой")]
        Simple = 0,   // Простой
        [Description("На дату")]
        Date = 1,   // На дату
        [Description("За период")]
        Period = 2   // С установкой периода

    }

    [Flags]
    /// <summary></summary>
    public enum eParamValueType : byte
    {
        [Description("Дата")]
        DateTime = 0,
        [Description("Строка")]
        String = 1,
        [Description("Число")]
        Number = 2,
        [Description("Булево")]
        Boolean = 3
    }

    /// <summary>Тип действия выполняемый в задании.</summary>
    public enum eTaskActionType : byte
    {
        [Description("Выполнить отчет")]
        ProcReport = 0,   // Действие с отчетом
        [Description("Выполнить запрос")]
        ProcRequest = 1  // Действие с запросом
    }

    [Flags]
    /// <summary>Формат вывода отчета</summary>
    public enum eReportOutputTypes : byte
    {
        [Description("Лист Excel 2007 (*.xlsx)")]
        XLSX,
        [Description("Документ HTML5 (*.htm)")]
        HTML5,
        [Description("Документ PDF (*.pdf)")]
        PDF,
        [Description("Текстовый файл UTF-8 (*.txt)")]
        TXT,
    }

    [Flags]
    ///<summary>программы для которых можно создать лицензионный запрос</summary>
    public enum eLicProgs : byte
    {
        [Description("-")]
        Empty,
        [Description("sybeTec")]
        sybeTec
    }


}
