// ЗАГЛУШКА: замена COM-коннектора 1С:Предприятия (V83.COMConnector). Самой 1С здесь нет, а Mono не создает COM-объекты по ProgID.
// Подключается так: у информационной базы AddInName = "V83.COMConnector, V83.COMConnector" (тип .NET вместо ProgID).
// Только члены, которые вызывает clsStat (GetComConnection, CreateRep, ProcessRequestTo1CD), с именами, как их пишет код.
//   Connect: File='<каталог>' (каталог должен существовать); Srvr=... отвергается - сервера здесь нет.
//   Отчет (ОтчетОбъект.<имя> или внешний .erf) выводит имя отчета, имя макета и каждый используемый параметр данных со значением;
//   Записать пишет это текстом в указанный файл, какой бы ни был тип файла.
//   Запрос: ВЫБРАТЬ, затем через запятую &параметры (SetParameter), числа и строки - одна строка результата; ...ГДЕ ЛОЖЬ - ни одной.
//   WriteLogEvent дописывает строку в 1Cv8Log.txt в каталоге базы.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace V83
{
    /// <summary>Коннектор: пул соединений и подключение к базе</summary>
    public class COMConnector
    {
        public int PoolCapacity { get; set; }
        public int PoolTimeout { get; set; }
        public int MaxConnections { get; set; }

        public Connection Connect(string connectionString)
        {
            var Params = connectionString.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim().Trim('\'', '"'), StringComparer.OrdinalIgnoreCase);
            if (Params.ContainsKey("Srvr"))
                throw new InvalidOperationException("Сервер 1С:Предприятия " + Params["Srvr"] + " недоступен");
            if (!Params.TryGetValue("File", out string folder) || !Directory.Exists(folder))
                throw new DirectoryNotFoundException("Информационная база не обнаружена: " + connectionString);
            return new Connection(folder);
        }
    }

    /// <summary>Соединение с файловой базой</summary>
    public class Connection
    {
        private readonly string Folder;

        public Connection(string pFolder) { Folder = pFolder; }

        public ExternalReportsManager ExternalReports { get; } = new ExternalReportsManager();
        public object ФабрикаXDTO { get; } = new object();
        public FileTypes SpreadsheetDocumentFileType { get; } = new FileTypes();
        public LogLevels EventLogLevel { get; } = new LogLevels();

        public object NewObject(string typeName, params object[] args)
        {
            if (typeName.StartsWith("ОтчетОбъект.", StringComparison.Ordinal))
                return new Report(typeName.Substring("ОтчетОбъект.".Length));
            switch (typeName)
            {
                case "ЧтениеXML": return new XmlReading();
                case "СериализаторXDTO": return new XdtoSerializer();
                case "ПараметрКомпоновкиДанных": return new DataParameter { Name = (string)args[0] };
                case "КомпоновщикМакетаКомпоновкиДанных": return new TemplateComposer();
                case "ПроцессорКомпоновкиДанных": return new CompositionProcessor();
                case "ТабличныйДокумент": return new SpreadsheetDocument();
                case "ПроцессорВыводаРезультатаКомпоновкиДанныхВТабличныйДокумент": return new OutputProcessor();
                case "Запрос": return new Query();
                default: throw new ArgumentException("Тип не определен (" + typeName + ")");
            }
        }

        public void WriteLogEvent(string eventName, object level, object metadata, object data, string comment)
        {
            File.AppendAllText(Path.Combine(Folder, "1Cv8Log.txt"),
                $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}\t{level}\t{eventName}\t{comment}{Environment.NewLine}");
        }
    }

    public class FileTypes
    {
        public string XLSX => "XLSX";
        public string HTML5 => "HTML5";
        public string PDF => "PDF";
        public string TXT => "TXT";
    }

    public class LogLevels
    {
        public string Information => "Информация";
    }

    public class ExternalReportsManager
    {
        public Report Create(string fileName, bool safeMode)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Файл внешнего отчета не найден", fileName);
            return new Report(Path.GetFileName(fileName));
        }
    }

    #region Отчет и компоновка

    public class Report
    {
        public Report(string pName) { Name = pName; }

        public string Name { get; }
        public SettingsComposer SettingsComposer { get; } = new SettingsComposer();

        public Template GetTemplate(string templateName) => new Template { Report = this, Name = templateName };
    }

    public class Template
    {
        public Report Report;
        public string Name;
    }

    public class SettingsComposer
    {
        public CompositionSettings settings { get; } = new CompositionSettings();
    }

    public class CompositionSettings
    {
        public DataParameters ПараметрыДанных { get; } = new DataParameters();
    }

    public class DataParameters
    {
        public readonly List<DataParameterValue> Items = new List<DataParameterValue>();

        /// <summary>Значение параметра по имени; схема заглушки принимает любой параметр</summary>
        public DataParameterValue НайтиЗначениеПараметра(DataParameter parameter)
        {
            var Value = Items.FirstOrDefault(i => i.Name == parameter.Name);
            if (Value == null)
                Items.Add(Value = new DataParameterValue { Name = parameter.Name });
            return Value;
        }
    }

    public class DataParameter
    {
        public string Name;
    }

    public class DataParameterValue
    {
        public string Name;
        public object Значение { get; set; }
        public bool Использование { get; set; }
    }

    public class XmlReading
    {
        public string FileName;

        public void ОткрытьФайл(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Файл настроек не найден", fileName);
            FileName = fileName;
        }
    }

    public class XdtoSerializer
    {
        /// <summary>Настройки из XML: каждый элемент parameter со своими соседями value и use</summary>
        public CompositionSettings ПрочитатьXML(XmlReading reading)
        {
            var Settings = new CompositionSettings();
            foreach (var p in XDocument.Load(reading.FileName).Descendants().Where(e => e.Name.LocalName == "parameter"))
            {
                var Value = Settings.ПараметрыДанных.НайтиЗначениеПараметра(new DataParameter { Name = p.Value.Trim() });
                Value.Значение = p.Parent.Elements().FirstOrDefault(e => e.Name.LocalName == "value")?.Value;
                Value.Использование = p.Parent.Elements().FirstOrDefault(e => e.Name.LocalName == "use")?.Value != "false";
            }
            return Settings;
        }
    }

    public class TemplateComposer
    {
        public CompositionTemplate Выполнить(Template scheme, CompositionSettings settings) => new CompositionTemplate { Scheme = scheme, Settings = settings };
    }

    public class CompositionTemplate
    {
        public Template Scheme;
        public CompositionSettings Settings;
    }

    public class CompositionProcessor
    {
        public CompositionTemplate Template;

        public void Инициализировать(CompositionTemplate template) { Template = template; }
    }

    public class OutputProcessor
    {
        private SpreadsheetDocument Document;

        public void УстановитьДокумент(SpreadsheetDocument document) { Document = document; }

        public void Вывести(CompositionProcessor processor)
        {
            var Template = processor.Template;
            Document.Lines.Add("Отчет: " + Template.Scheme.Report.Name);
            Document.Lines.Add("Макет: " + Template.Scheme.Name);
            foreach (var p in Template.Settings.ПараметрыДанных.Items.Where(i => i.Использование))
                Document.Lines.Add($"{p.Name}: {(p.Значение is DateTime d ? d.ToString("dd.MM.yyyy HH:mm:ss") : p.Значение)}");
        }
    }

    public class SpreadsheetDocument
    {
        public readonly List<string> Lines = new List<string>();

        public void Записать(string fileName, object fileType) => File.WriteAllLines(fileName, Lines);
    }

    #endregion

    #region Запрос

    public class Query
    {
        private readonly Dictionary<string, object> Parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string Text { get; set; }

        public void SetParameter(string name, object value) { Parameters[name] = value; }

        public QueryResult Execute()
        {
            var match = Regex.Match(Text ?? string.Empty, @"^\s*ВЫБРАТЬ\s+(.*?)(\s+ГДЕ\s+ЛОЖЬ)?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
                throw new InvalidOperationException("Синтаксическая ошибка: ожидается ВЫБРАТЬ");
            var Row = Regex.Matches(match.Groups[1].Value, @"""(?:[^""]|"""")*""|[^,]+").Cast<Match>().Select(m => Evaluate(m.Value)).ToArray();
            return new QueryResult(Row, match.Groups[2].Success);
        }

        /// <summary>Поле списка выборки: &параметр, число или строка, с необязательным псевдонимом КАК</summary>
        private object Evaluate(string field)
        {
            field = Regex.Replace(field.Trim(), @"\s+КАК\s+\w+$", string.Empty, RegexOptions.IgnoreCase);
            if (field.StartsWith("&"))
                return Parameters.TryGetValue(field.Substring(1), out object value) ? value
                    : throw new InvalidOperationException("Не установлено значение параметра " + field);
            if (field.StartsWith("\"") && field.EndsWith("\"") && field.Length > 1)
                return field.Substring(1, field.Length - 2).Replace("\"\"", "\"");
            if (decimal.TryParse(field, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number))
                return number;
            throw new InvalidOperationException("Синтаксическая ошибка: " + field);
        }
    }

    public class QueryResult
    {
        private readonly object[] Row;
        private readonly bool IsEmpty;

        public QueryResult(object[] pRow, bool pIsEmpty) { Row = pRow; IsEmpty = pIsEmpty; Columns = new ResultColumns(pRow.Length); }

        public ResultColumns Columns { get; }

        public Selection Select() => new Selection(IsEmpty ? new object[0][] : new[] { Row });
    }

    public class ResultColumns
    {
        private readonly int count;

        public ResultColumns(int pCount) { count = pCount; }

        public int Count() => count;
    }

    public class Selection
    {
        private readonly object[][] Rows;
        private int Index = -1;

        public Selection(object[][] pRows) { Rows = pRows; }

        public bool Next() => ++Index < Rows.Length;

        public object Get(int column) => Rows[Index][column];
    }

    #endregion
}
