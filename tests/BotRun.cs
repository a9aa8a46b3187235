using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using sybeTec_BotSvc;
using sybeTec_Classes;

namespace sybeTec.Tests
{
    /// <summary>Запуск бота, как его запускает Program, поверх консоли заглушки Telegram</summary>
    static class BotRun
    {
        /// <summary>Настройки с пользователями: 1 - "Все", 2 - без ролей</summary>
        public static cBotParams NewParams(string dir)
        {
            var Params = clsStat.InitBotParams(dir);
            Params.Name = "ТестБот";
            Params.Token = "123:abc";
            Params.UsersCol.Add(new cTUser { id = 1, Name = "Первый", Roles = "Все" });
            Params.UsersCol.Add(new cTUser { id = 2, Name = "Второй", Roles = "" });
            return Params;
        }

        public static string Run(cBotParams Params, string dir, string expected, params string[] input) => Run(Params, dir, expected, TimeSpan.Zero, input);

        /// <summary>Сохраняет настройки в dir, запускает бота, подает строки ввода, ждет, пока в выводе не появится expected, и еще settle</summary>
        public static string Run(cBotParams Params, string dir, string expected, TimeSpan settle, params string[] input)
        {
            clsStat.PrepareToSaveParams(Params);
            clsStat.Serialize(Params, Path.Combine(dir, clsStat.ParamsFileName));
            sybeTec_BotSvc.Properties.Settings.Default["BotParamsPath"] = dir;
            var output = new StringWriter();
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            TextWriter synced = TextWriter.Synchronized(output);
            Console.SetOut(synced);
            Console.SetIn(new StringReader(string.Join(Environment.NewLine, input)));
            // Synchronized пишет под блокировкой самого писателя; читаем под той же, пока бот пишет из своих потоков
            string Text() { lock (synced) return output.ToString(); }
            try
            {
                GC.KeepAlive(new cORBot());
                var watch = Stopwatch.StartNew();
                while (!Text().Contains(expected) && watch.Elapsed.TotalSeconds < 20)
                    Thread.Sleep(50);
                Thread.Sleep(settle);
                return Text();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
        }
    }
}
