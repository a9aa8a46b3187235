using System;
using System.IO;
using System.Linq;
using sybeTec_Classes;
using Xunit;

namespace sybeTec.Tests
{
    /// <summary>Рассылка по расписанию: задания выполняет таймер бота</summary>
    public class ScheduleTests
    {
        [Fact]
        public void TimerMailsTodaysTasksToTheMailingRolesOncePerInterval()
        {
            string dir = TestDir.Create();
            var Params = BotRun.NewParams(dir);
            var ib = new cInfoBase { Name = "Склад", IBType = eIBTypes.local, LocalPath = dir, AddInName = "V83.COMConnector, V83.COMConnector" };
            var req = new cReq { Name = "Остаток", Roles = "Склад", InfoBaseUID = ib.UID, QueryText = "ВЫБРАТЬ 7", ResultTemplate = "Остаток {0}", EmptyResultTemplate = "" };
            var rep = new cRep { Name = "Движение", NameConf = "Движение", SKDName = "Основная", ReportType = eReportTypes.Period, Roles = "Склад;Бухгалтер",
                InfoBaseUID = ib.UID, ParameterNamePeriod1 = "Начало", ParameterNamePeriod2 = "Конец" };
            Params.InfoBasesCol.Add(ib);
            Params.RequestsCol.Add(req);
            Params.ReportsCol.Add(rep);
            Params.UsersCol.Add(new cTUser { id = 21, Name = "Кладовщик", Roles = "Склад" });
            Params.UsersCol.Add(new cTUser { id = 22, Name = "Бухгалтер", Roles = "Все;Бухгалтер" });
            Params.UsersCol.Add(new cTUser { id = 23, Name = "Продавец", Roles = "Продажи" });
            int today = ((int)DateTime.Now.DayOfWeek + 6) % 7; // 0 - понедельник
            var Tasks = new[] { (eTaskActionType.ProcRequest, req.UID, 0), (eTaskActionType.ProcReport, rep.UID, 60) }.Select(t =>
            {
                var task = new cTask { Name = "Рассылка", IsActive = true, ActionType = t.Item1, ActionUID = t.Item2, interval = t.Item3, MailingRoles = "Склад;Бухгалтер" };
                task.WeekShedule[today] = true;
                Params.TasksCol.Add(task);
                return task;
            }).ToList();

            string output = BotRun.Run(Params, dir, "отправлен Бухгалтер (22)", TimeSpan.FromSeconds(7));

            var lines = output.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            string day = DateTime.Now.ToString("dd.MM.yyyy");
            foreach (var chat in new[] { 21, 22 })
            {
                Assert.Single(lines, $"{chat}: Остаток 7");
                Assert.Single(lines, l => l.StartsWith($"{chat}: document Report1_"));
            }
            Assert.Contains($"Начало: {day} 00:00:00{Environment.NewLine}Конец: {day} 23:59:59", output);
            Assert.DoesNotContain(lines, l => l.StartsWith("23: "));
            foreach (var task in Tasks)
            {
                var Kept = (cReqParams)clsStat.DeSerialize(Path.Combine(dir, "ProcParams", task.UID.ToString()));
                Assert.True(DateTime.Now - Kept.ProcDate < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void TimerKeepsTickingAfterATaskFails()
        {
            string dir = TestDir.Create();
            var Params = BotRun.NewParams(dir);
            var ib = new cInfoBase { Name = "Склад", IBType = eIBTypes.local, LocalPath = dir, AddInName = "V83.COMConnector, V83.COMConnector" };
            var req = new cReq { Name = "Остаток", Roles = "Все", InfoBaseUID = ib.UID, QueryText = "ВЫБРАТЬ 7", ResultTemplate = "Остаток {0}", EmptyResultTemplate = "" };
            Params.InfoBasesCol.Add(ib);
            Params.RequestsCol.Add(req);
            int today = ((int)DateTime.Now.DayOfWeek + 6) % 7;
            // первое задание (раз в сутки) подходит через 9 с, то есть не раньше второго тика; второе (без ролей рассылки) падает на первом
            foreach (var Roles in new[] { "Все", null })
            {
                var task = new cTask { Name = "Рассылка", IsActive = true, ActionType = eTaskActionType.ProcRequest, ActionUID = req.UID, MailingRoles = Roles };
                task.WeekShedule[today] = true;
                Params.TasksCol.Add(task);
            }
            clsStat.Serialize(new cReqParams { ProcDate = DateTime.Now.AddDays(-1).AddSeconds(9), ResultArgs = new object[10] },
                Path.Combine(dir, "ProcParams", Params.TasksCol[0].UID.ToString()));

            string output = BotRun.Run(Params, dir, "1: Остаток 7");
            Assert.Contains("1: Остаток 7", output);
        }
    }
}
