using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using sybeTec_Classes;
using Xunit;

namespace sybeTec.Tests
{
    /// <summary>Задания бота в чате: настройки пишет тест, строки обновлений подаются в консоль, ответы читаются из вывода</summary>
    public class BotTests
    {
        private readonly string dir = TestDir.Create();
        private readonly cBotParams Params;
        private readonly cInfoBase LogBase;

        public BotTests()
        {
            Params = BotRun.NewParams(dir);
            Params.CountButtonsInRow = 2;
            LogBase = new cInfoBase { Name = "Журнал", IBType = eIBTypes.logdb, LocalPath = dir };
            Params.InfoBasesCol.Add(LogBase);
            foreach (var (Name, Type, Roles) in new[] { ("Простой", eReportTypes.Simple, "Все"), ("На дату", eReportTypes.Date, "Бухгалтер;Все"),
                ("За период", eReportTypes.Period, "Все"), ("Четвертый", eReportTypes.Simple, "Все"), ("Закрытый", eReportTypes.Simple, "Бухгалтер") })
                Params.ReportsCol.Add(new cRep { Name = Name, ReportType = Type, Roles = Roles });
        }

        private cReq AddRequest(string Name, string Query)
        {
            var req = new cReq { Name = Name, Roles = "Все", InfoBaseUID = LogBase.UID, QueryText = Query,
                ResultTemplate = "Новых событий: {0}, последнее {1}", EmptyResultTemplate = "Новых событий нет", EmtyResultMarker = eReqFieldNum.Field1 };
            Params.RequestsCol.Add(req);
            return req;
        }

        [Fact]
        public void StartWelcomesByNameThenShowsMainMenu()
        {
            string output = BotRun.Run(Params, dir, "[Отчеты] [Выборки]", "1 /start");
            int welcome = output.IndexOf("1: Добро пожаловать в ТестБот!");
            Assert.True(welcome >= 0, output);
            Assert.True(output.IndexOf("Справка: /help") > welcome, output);
        }

        [Fact]
        public void HelpSendsHelpText()
        {
            string output = BotRun.Run(Params, dir, "предназначен", "1 /help");
            Assert.Contains("1: <b>Информация</b> \n Бот sybeTec предназначен для получения отчетов из 1С.", output.Replace("\r", ""));
        }

        [Fact]
        public void MenusListWhatTheUsersRolesMeetInRows()
        {
            AddRequest("Ошибки", "SELECT 1");
            string output = BotRun.Run(Params, dir, "Доступные выборки", "1 Отчеты", "1 Выборки");
            string nl = Environment.NewLine;
            Assert.Contains($"1: Доступные отчеты{nl}  [Простой] [На дату]{nl}  [За период] [Четвертый]{nl}  {nl}  [Отчеты] [Выборки]", output);
            Assert.DoesNotContain("Закрытый", output);
            Assert.Contains($"1: Доступные выборки{nl}  [Ошибки]{nl}  [Отчеты] [Выборки]", output);
        }

        [Fact]
        public void ReportNameSendsItsCardWithTheMenuOfItsType()
        {
            string output = BotRun.Run(Params, dir, "Выберите период:", "1 Простой", "1 На дату", "1 За период");
            DateTime now = DateTime.Now;
            DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
            Assert.Contains("1: <b>Простой</b> \n " + Environment.NewLine + "  [📄 Сформировать | RE#Простой]", output);
            Assert.Contains("Выберите дату:", output);
            Assert.Contains($" | RE#На дату##{now.AddDays(-1):yyyyMMdd}]", output);
            Assert.Contains($" | RE#На дату##{monday.AddDays(-1):yyyyMMdd}235959]", output);
            Assert.Contains($" | RE#За период#{monday:yyyyMMdd}#{now:yyyyMMdd}235959]", output);
            Assert.Contains($" | RE#За период#{now:yyyyMM}01#{now:yyyyMMdd}235959]", output);
        }

        [Fact]
        public void RequestOnLogDatabaseSendsRowThenEmptyTemplateAndKeepsTheRow()
        {
            using (var con = new SQLiteConnection($"Data Source='{Path.Combine(dir, "1cv8.lgd")}'"))
            {
                con.Open();
                new SQLiteCommand("CREATE TABLE EventLog (rowID INTEGER PRIMARY KEY, comment TEXT)", con).ExecuteNonQuery();
                foreach (var comment in new[] { "вход", "ошибка" })
                {
                    var insert = new SQLiteCommand("INSERT INTO EventLog (comment) VALUES (@comment)", con);
                    insert.Parameters.AddWithValue("@comment", comment);
                    insert.ExecuteNonQuery();
                }
            }
            var req = AddRequest("Ошибки", "SELECT count(*), max(rowID) FROM EventLog WHERE rowID > ifnull(@пр1, 0) AND @ТекущаяДата > @ДатаПоследнегоВыполнения");

            string output = BotRun.Run(Params, dir, "Новых событий нет", "1 Ошибки", "1 Ошибки");

            Assert.Contains("1: Новых событий: 2, последнее 2" + Environment.NewLine + "1: Новых событий нет", output);
            var Kept = (cReqParams)clsStat.DeSerialize(Path.Combine(dir, "ProcParams", req.UID.ToString()));
            Assert.Equal(2L, Kept.ResultArgs[1]);
        }

        [Fact]
        public void FailingRequestsSendErrorAndLogIt()
        {
            AddRequest("Сломанная", "SELECT * FROM НетТакой");
            AddRequest("Без базы", "SELECT 1").InfoBaseUID = Guid.Empty;
            AddRequest("Шаблон", "SELECT 1, 2").ResultTemplate = "Итог {0} {руб}";
            string output = BotRun.Run(Params, dir, "\"Шаблон\", чат 1", TimeSpan.FromSeconds(1), "1 Сломанная", "1 Без базы", "1 Шаблон");
            Assert.Equal(3, output.Split(new[] { "1: Произошла ошибка!" }, StringSplitOptions.None).Length - 1);
            foreach (var Name in new[] { "Сломанная", "Без базы", "Шаблон" })
                Assert.Contains($"Ошибка выполнения выборки \"{Name}\", чат 1 - ", output);
        }

        [Fact]
        public void UnknownUserIsSavedAsGuestAndUserWithoutRolesIsDenied()
        {
            string output = BotRun.Run(Params, dir, "предназначен", "2 /start", "3 /help");

            var chat2 = output.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Where(l => l.StartsWith("2: "));
            Assert.Equal(new[] { "2: 🔒 Доступ запрещен!" }, chat2);
            var Guest = clsStat.InitBotParams(dir).UsersCol.Single(u => u.id == 3);
            Assert.Equal("Все", Guest.Roles);
        }

        [Fact]
        public void OtherTextOrNoTextShowsMainMenu()
        {
            // "1" - сообщение без текста (фото, стикер)
            string output = BotRun.Run(Params, dir, "[Отчеты] [Выборки]", TimeSpan.FromSeconds(1), "1", "1 привет");
            Assert.Equal(2, output.Split(new[] { "1: <b>Ваши отчеты всегда рядом...</b>" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void WithoutKeyOnlyTheFirstThreeReportsAreServed()
        {
            string output = BotRun.Run(Params, dir, "расширить лицензию", "button 1 RE#Четвертый");
            Assert.Contains("answer 1: Received RE#Четвертый", output);
            Assert.Contains("1: Доступ ограничен. Необходимо расширить лицензию!", output);
        }
    }
}
