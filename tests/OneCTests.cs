using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using sybeTec_Classes;
using Xunit;

namespace sybeTec.Tests
{
    /// <summary>Отчеты и выборки 1С из бота, через заглушку COM-коннектора</summary>
    public class OneCTests
    {
        private const string StubConnector = "V83.COMConnector, V83.COMConnector";
        private readonly string dir = TestDir.Create();
        private readonly cBotParams Params;
        private readonly cInfoBase FileBase;

        public OneCTests()
        {
            Params = BotRun.NewParams(dir);
            FileBase = new cInfoBase { Name = "Бухгалтерия", IBType = eIBTypes.local, LocalPath = Path.Combine(dir, "base"), AddInName = StubConnector };
            Directory.CreateDirectory(FileBase.LocalPath);
            Params.InfoBasesCol.Add(FileBase);
        }

        private void AddReport(string Name, string NameConf, eReportTypes Type, cInfoBase ib)
        {
            Params.ReportsCol.Add(new cRep { Name = Name, NameConf = NameConf, SKDName = "Основная", ReportType = Type, Roles = "Все", InfoBaseUID = ib.UID,
                ParameterNameDate = "НаДату", ParameterNamePeriod1 = "Начало", ParameterNamePeriod2 = "Конец" });
        }

        /// <summary>Текст документа, отправленного в чат, после строки "chat: document file "caption" N bytes"</summary>
        private static string Document(string output, long chat, string file, string caption)
        {
            var match = Regex.Match(output, $@"^{chat}: document {file} ""{caption}"" \d+ bytes\r?\n(.*?)\r?\nОтчет """, RegexOptions.Multiline | RegexOptions.Singleline);
            Assert.True(match.Success, output);
            return match.Groups[1].Value.Replace("\r", "").TrimEnd('\n');
        }

        [Fact]
        public void ReportButtonSendsDocumentWithTheChosenDates()
        {
            Params.LogReportsProc = true;
            Directory.CreateDirectory(Path.Combine(dir, "ExternalReps"));
            File.WriteAllText(Path.Combine(dir, "ExternalReps", "Склад.erf"), "");
            Directory.CreateDirectory(Path.Combine(dir, "RepSettings"));
            File.WriteAllText(Path.Combine(dir, "RepSettings", "Склад.xml"),
                "<Settings><dataParameters><item><parameter>Склад</parameter><value>Основной</value></item></dataParameters></Settings>");
            AddReport("Продажи", "Продажи", eReportTypes.Simple, FileBase);
            AddReport("Остатки", "Склад.erf", eReportTypes.Date, FileBase);
            Params.ReportsCol[1].SKDSettingsFileName = "Склад.xml";
            AddReport("Выручка", "Выручка", eReportTypes.Period, FileBase);
            Params.UsersCol[0].ReportOutputType = eReportOutputTypes.TXT;

            string output = BotRun.Run(Params, dir, "Отчет \"Выручка\" отправлен",
                "button 1 RE#Продажи", "button 1 RE#Остатки##20261217", "button 1 RE#Выручка#20261201#20261218235959");

            Assert.Equal("Отчет: Продажи\nМакет: Основная", Document(output, 1, @"Report1_\d{4}\.txt", @"Продажи_\d{4}\.txt"));
            Assert.Equal("Отчет: Склад.erf\nМакет: Основная\nСклад: Основной\nНаДату: 17.12.2026 23:59:59",
                Document(output, 1, @"Report2_\d{4}\.txt", @"Остатки_\d{4}\.txt"));
            Assert.Equal("Отчет: Выручка\nМакет: Основная\nНачало: 01.12.2026 00:00:00\nКонец: 18.12.2026 23:59:59",
                Document(output, 1, @"Report3_\d{4}\.txt", @"Выручка_\d{4}\.txt"));
            string[] log = File.ReadAllLines(Path.Combine(FileBase.LocalPath, "1Cv8Log.txt"));
            Assert.Equal(3, log.Length);
            Assert.EndsWith("Отчет \"Выручка\", предоставлен Первый (1)", log[2]);
        }

        [Fact]
        public void ReportFileTypeFollowsTheUsersOutputType()
        {
            AddReport("Продажи", "Продажи", eReportTypes.Simple, FileBase);
            var types = new[] { eReportOutputTypes.XLSX, eReportOutputTypes.HTML5, eReportOutputTypes.PDF, eReportOutputTypes.TXT };
            for (int i = 0; i < types.Length; i++)
                Params.UsersCol.Add(new cTUser { id = 11 + i, Name = "Получатель", Roles = "Все", ReportOutputType = types[i] });

            string output = BotRun.Run(Params, dir, "Получатель (14)", "button 11 RE#Продажи", "button 12 RE#Продажи", "button 13 RE#Продажи", "button 14 RE#Продажи");

            foreach (var (chat, ext) in new[] { (11, "xlsx"), (12, "htm"), (13, "pdf"), (14, "txt") })
                Assert.Matches($@"{chat}: document Report1_\d{{4}}\.{ext} ""Продажи_\d{{4}}\.{ext}""", output);
        }

        [Fact]
        public void ReportOnMissingBaseSendsErrorAndLogsIt()
        {
            var Missing = new cInfoBase { Name = "Нет", IBType = eIBTypes.local, LocalPath = Path.Combine(dir, "нет"), AddInName = StubConnector };
            Params.InfoBasesCol.Add(Missing);
            AddReport("Продажи", "Продажи", eReportTypes.Simple, Missing);

            string output = BotRun.Run(Params, dir, "Ошибка формирования отчета", "button 1 RE#Продажи");

            Assert.Contains("1: Произошла ошибка!", output);
            Assert.Contains("Ошибка формирования отчета \"Продажи\", пользователь Первый (1) - Ошибка подключения к информационной базе!", output);
        }

        [Fact]
        public void RequestOnFileBaseFillsTemplateOrSendsEmptyTemplate()
        {
            foreach (var (Name, Query) in new[] { ("Долг", "ВЫБРАТЬ 1500.50 КАК Сумма, \"ООО Ромашка\""), ("Пусто", "ВЫБРАТЬ 1 ГДЕ ЛОЖЬ") })
                Params.RequestsCol.Add(new cReq { Name = Name, Roles = "Все", InfoBaseUID = FileBase.UID, QueryText = Query,
                    ResultTemplate = "Долг {1}: {0}", EmptyResultTemplate = "Долгов нет" });

            string output = BotRun.Run(Params, dir, "Долгов нет", "1 Долг", "1 Пусто");

            Assert.Contains("1: Долг ООО Ромашка: 1500.50" + Environment.NewLine + "1: Долгов нет", output);
        }
    }
}
