/*
 * Runs a Telegram bot service: Init loads the settings from a configured path, connects with the
 * stored token, wires the update handlers and starts a six-second timer before receiving updates.
 * Every incoming message or button press goes through GetMsg, which resolves the sender to a known
 * user (creating a guest if unseen) and blocks users with no roles. Text commands open
 * reply-keyboard menus of reports and requests filtered by GetGrant. A report name opens an inline
 * menu of date ranges whose callback data ("RE#name#start#end") comes back into ReportExec. The
 * timer runs active scheduled tasks through ProcTask, which mails reports or request results to
 * every user holding a matching role and saves the run date to disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telegram.Bot;
using Telegram.Bot.Args;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Types.ReplyMarkups;
using System.IO;
using System.Timers;
using sybeTec_Classes;
using System.Reflection;

namespace sybeTec_BotSvc
{
    /// <summary>
    /// Holds the live client, the loaded settings and the schedule timer; MaxReportID defaults to 3
    /// and caps which reports (by 1-based position in ReportsCol) may be built unless a licence
    /// value replaces it in Init.
    /// </summary>
    public class cORBot
    {
        /// <summary>
        /// Stays null when Init returns early (no token or connection failure), so no handlers or
        /// timer exist in that case.
        /// </summary>
        public TelegramBotClient Bot;
        /// <summary>
        /// Shared settings object: users, reports, requests and tasks are all read from it, and
        /// GetUser adds users to it and writes it back to disk.
        /// </summary>
        public cBotParams BotParams;
        /// <summary>
        /// Fires ScheduleProc; ScheduleProc flips Enabled off and back on around each run so runs
        /// do not overlap.
        /// </summary>
        private Timer timer;

        //Параметры
        private int MaxReportID = 3;
        /// <summary>
        /// Folder prefix for the settings; GetUser appends clsStat.ParamsFileName to it when
        /// saving.
        /// </summary>
        private string BotParamsPath = Properties.Settings.Default.BotParamsPath;

        public cORBot()
        {
            // All setup happens in the constructor, so a constructed instance is already receiving
            // updates when setup succeeds.
            Init();
        }

        private void Init()
        {
            // A null Token is treated as "not configured": the method logs and stops before any
            // client is created.
            BotParams = clsStat.InitBotParams(BotParamsPath);
            if (BotParams.Token == null)
            {
                clsStat.AddLog("Не выполнена настройка.", true);
                return;
            }
            //Подключение к telegram
            try { Bot = new TelegramBotClient(BotParams.Token); }
            catch (Exception e)
            {
                clsStat.AddLog("Ошибка подключения к серверу! " + e.Message, true);
                return;
            }
            // Blocks on the bot's own account info before handlers are attached; a failure here
            // throws out of the constructor rather than being caught.
            BotParams.BotOwner = Bot.GetMeAsync().Result;
            Bot.OnCallbackQuery += BotOnCallbackQueryReceived;
            Bot.OnMessage += BotOnMessageReceived;
            // Edited messages are handled exactly like new ones, so editing a message to a report
            // name re-runs the lookup.
            Bot.OnMessageEdited += BotOnMessageReceived;
            Bot.OnInlineQuery += BotOnInlineQueryReceived;
            Bot.OnInlineResultChosen += BotOnChosenInlineResultReceived;
            Bot.OnReceiveError += BotOnReceiveError;

            clsStat.AddLog(string.Format("Бот \"{0}\" запущен.", BotParams.Name), BotParams.LogEvents);
            clsStat.AddLog(string.Format("Версия {0}", Assembly.GetExecutingAssembly().GetName().Version),
                BotParams.LogEvents);
            clsStat.AddLog(string.Format("Путь настроек \"{0}\"", BotParamsPath), BotParams.LogEvents);

            // With a licence present its ReportCount replaces the default limit of 3 used by
            // ReportExec.
            if (BotParams.Lic != null)
            {
                MaxReportID = BotParams.Lic.ReportCount;
            }
            // Interval is 6000 ms; AutoReset keeps it firing until ScheduleProc toggles it.
            timer = new Timer(6000);
            timer.Elapsed += ScheduleProc;
            timer.AutoReset = true;
            timer.Enabled = true;
            // Receiving starts last, after every handler and the timer are in place, so no update
            // arrives before its handler is attached.
            Bot.StartReceiving();
        }

        #region Обработчики Telegram

        #region Обработчик OnReceiveError
        private void BotOnReceiveError(object sender, ReceiveErrorEventArgs receiveErrorEventArgs)
        {

        }
        #endregion

        #region Обработчик OnChosenInlineResultReceived
        private void BotOnChosenInlineResultReceived(object sender, ChosenInlineResultEventArgs chosenInlineResultEventArgs)
        {
            Console.WriteLine(string.Format("Received choosen inline result: {0}", chosenInlineResultEventArgs.ChosenInlineResult.ResultId));
        }
        #endregion

        #region Обработчик OnInlineQueryReceived
        private void BotOnInlineQueryReceived(object sender, InlineQueryEventArgs inlineQueryEventArgs)
        {
        
        }
        #endregion

        #region Обработчик OnMessageReceived
        private async void BotOnMessageReceived(object sender, MessageEventArgs messageEventArgs)
        {
            // GetMsg returns null both for updates without a message and for users denied access;
            // in the second case the denial has already been sent.
            cMsg msg = GetMsg(messageEventArgs);
            if (msg == null) return;

            // Prefix checks come first, so any text starting with a menu word opens that menu even
            // if a report or request has that name.
            if (msg.Text.StartsWith("Отчеты"))
            {
                SendObjectsMenu(msg, BotParams.ReportsCol, "Доступные отчеты");
            }
            else if (msg.Text.StartsWith("Выборки"))
            {
                SendObjectsMenu(msg, BotParams.RequestsCol, "Доступные выборки");
            }
            else if (msg.Text.StartsWith("/start"))
            {
                await Bot.SendTextMessageAsync(msg.ChatId,string.Format("Добро пожаловать в {0}!",BotParams.Name));
                SendMainMenu(msg);
            }
            else if (msg.Text.StartsWith("/help"))
            {
                SendHelp(messageEventArgs);
            }
            else
            {
                // Falls back to exact name matching; when a request and a report share a name the
                // request wins because it is checked first.
                cReq req = BotParams.RequestsCol.FirstOrDefault(r => r.Name == msg.Text);
                cRep rep = BotParams.ReportsCol.FirstOrDefault(r => r.Name == msg.Text);
                if (req != null)
                {
                    // Requests run immediately for the sender alone; reports instead get a
                    // period-choice menu whose buttons lead to the callback handler.
                    RequestExec(new ObservableCollection<cTUser>() { msg.User }, req);
                }
                else if (rep != null)
                {
                    SendRepInfo(msg.ChatId, rep);
                }
                else
                {
                    SendMainMenu(msg);
                }
            }
        }
        #endregion

        #region Обработчик OnCallbackQueryReceived
        private async void BotOnCallbackQueryReceived(object sender, CallbackQueryEventArgs callbackQueryEventArgs)
        {
            //Обработчик выполнения команды из списка (inline кнопки)
            cMsg msg = GetMsg(callbackQueryEventArgs);
            if (msg == null) return;
            // The callback is answered before parsing so the client stops its loading indicator
            // even when the data turns out to be unusable.
            await Bot.AnswerCallbackQueryAsync(
                callbackQueryEventArgs.CallbackQuery.Id,
                $"Received {callbackQueryEventArgs.CallbackQuery.Data}");

            // Data is split on '#': field 0 is the command, field 1 the report name, fields 2 and
            // 3 the period bounds. Example: "RE#Sales#20240101#20240131235959" gives four fields;
            // data with fewer than two fields is ignored.
            string[] CommParams = (callbackQueryEventArgs.CallbackQuery.Data ?? String.Empty).Split('#');
            if (CommParams.Length < 2) return;
            string RepName = CommParams[1];
            cRep rep = BotParams.ReportsCol.FirstOrDefault(r => r.Name == RepName);
            if (rep == null) return;
            string com = CommParams[0];
            // Only "RE" triggers work; any other command prefix is silently ignored after the
            // lookup.
            switch (com)
            {
                case "RE":
                    ReportExec(new ObservableCollection<cTUser>() { msg.User }, rep, CommParams);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region GetMsg
        /// <summary>
        /// Accepts either event-args type and reduces it to chat id, text and a resolved user;
        /// returns null when there is no message or the user's role string is empty.
        /// </summary>
        private cMsg GetMsg(object obj)
        {
            //Выделяем из входных параметров как минимум Text и User
            Telegram.Bot.Types.Message message = null;
            Telegram.Bot.Types.User user = null;
            if (obj is CallbackQueryEventArgs callbackArgs)
            {
                // For a button press the message is the one carrying the keyboard, so the user
                // must come from the callback itself, not from that message's author.
                message = callbackArgs.CallbackQuery.Message;
                user = callbackArgs.CallbackQuery.From;
            }
            if (obj is MessageEventArgs messageArgs) 
            {
                message = messageArgs.Message;
                user = messageArgs.Message.From;
            }

            if (message == null) return null;
            cMsg msg = new cMsg();
            msg.ChatId = message.Chat.Id;
            // Null text (stickers, photos) becomes empty so the StartsWith and name checks in the
            // handler never meet null.
            msg.Text = message.Text ?? String.Empty;
            msg.User = GetUser(user);

            // Users created by GetUser always get the role "Все", so only users stored with an
            // empty role string reach this denial.
            if (msg.User == null || msg.User.Roles == String.Empty)
            {
                // The denial is sent without await; the method returns null without waiting for
                // delivery.
                Bot.SendTextMessageAsync(msg.ChatId, "🔒 Доступ запрещен!");
                clsStat.AddLog(string.Format("Доступ владельцу чата {0} запрещен!", msg.ChatId), true);
                return null;
            }
            return msg;
        }
        #endregion

        #region SendMainMenu
        /// <summary>
        /// Sends the two-button root keyboard; it persists on screen because oneTimeKeyboard is
        /// false.
        /// </summary>
        private async void SendMainMenu(cMsg msg)
        {
            await Bot.SendChatActionAsync(msg.ChatId, ChatAction.Typing);
            var keyboard = new ReplyKeyboardMarkup(
                new[]{
                    new KeyboardButton("Отчеты"),
                    new KeyboardButton("Выборки")
                },
                resizeKeyboard: true, oneTimeKeyboard: false);
            await Bot.SendTextMessageAsync(
                msg.ChatId,
                "<b>Ваши отчеты всегда рядом...</b> \n\n " +
                "Справка: /help", parseMode: Telegram.Bot.Types.Enums.ParseMode.Html, replyMarkup: keyboard);
        }

        /// <summary>
        /// Col is dynamic so the same code builds menus from ReportsCol and RequestsCol; each item
        /// needs Count/indexer on the collection and Name/Roles on the element.
        /// </summary>
        private async void SendObjectsMenu(cMsg msg, dynamic Col, string InfoText)
        {
            await Bot.SendChatActionAsync(msg.ChatId, ChatAction.Typing);
            
            //Группируем по BotParams.CountButtonsInRow
            KeyboardButton[][] ButtonArr = new KeyboardButton[1][];
            int row = 0;
            ButtonArr[row] = new KeyboardButton[0];
            // i counts buttons in the current row; when it reaches CountButtonsInRow a new empty
            // row is started. Example: 5 granted items, 2 per row gives rows [a,b],[c,d],[e]; with
            // exactly 4 items a trailing empty row is left before the navigation row.
            int i = 0;
            for (int k = 0; k < Col.Count; k++)
            {
                // Items the user has no shared role with are skipped entirely, so they never
                // appear as buttons.
                if (this.GetGrant(msg.User.Roles, Col[k].Roles))
                {
                    Array.Resize(ref ButtonArr[row], ButtonArr[row].Length + 1);
                    int n = ButtonArr[row].Length - 1;
                    ButtonArr[row][n] = new KeyboardButton(Col[k].Name);
                    i++;
                    if (i >= BotParams.CountButtonsInRow)
                    {
                        row++;
                        Array.Resize(ref ButtonArr, ButtonArr.Length + 1);
                        ButtonArr[row] = new KeyboardButton[0];
                        i = 0;
                    }
                }
            }
            //Добавляем кнопки переходов
            string[] MenuCommands = new string[2] { "Отчеты", "Выборки" };
            KeyboardButton[] btn_tr = new KeyboardButton[0];
            foreach (string s in MenuCommands)
            {
                Array.Resize(ref btn_tr, btn_tr.Length + 1);
                int n = btn_tr.Length;
                btn_tr[n - 1] = new KeyboardButton(s);
            }
            Array.Resize(ref ButtonArr, ButtonArr.Length + 1);
            ButtonArr[ButtonArr.Length - 1] = btn_tr;

            //Подготавливаем меню
            var keyboard = new ReplyKeyboardMarkup(ButtonArr, resizeKeyboard: true, oneTimeKeyboard: false);

            await Bot.SendTextMessageAsync(
                msg.ChatId,
                InfoText, parseMode: Telegram.Bot.Types.Enums.ParseMode.Html, replyMarkup: keyboard);
        }
        #endregion

        #region SendHelp
        /// <summary>
        /// Sends a fixed HTML help text; replyMarkup null leaves the current keyboard unchanged.
        /// </summary>
        private async void SendHelp(MessageEventArgs messageEventArgs)
        {
            Telegram.Bot.Types.Message message = messageEventArgs.Message;
            long ChatId = message.Chat.Id;
            await Bot.SendChatActionAsync(ChatId, ChatAction.Typing);
            string Text = "<b>Информация</b> \n " +
                  "Бот sybeTec предназначен для получения отчетов из 1С.";
            await Bot.SendTextMessageAsync(
                ChatId,
                Text, parseMode: Telegram.Bot.Types.Enums.ParseMode.Html, replyMarkup: null);
        }
        #endregion

        #region SendRepInfo
        private async void SendRepInfo(long ChatId, cRep rep)
        {
            await Bot.SendChatActionAsync(ChatId, ChatAction.Typing);
            string InfoText = String.Empty;
            // Callback data starts with "RE#name"; the menu builders append the period fields to
            // it, and BotOnCallbackQueryReceived splits it back apart.
            string sCommand = $"RE#{rep.Name}";
            // dynamic because Simple yields a single row while Date and Period yield a jagged
            // array, letting the matching InlineKeyboardMarkup constructor be chosen at run time.
            dynamic repmenu;

            switch (rep.ReportType)
            {
                case eReportTypes.Simple:
                    // Simple reports get one button with no period fields, so the callback data
                    // has only two parts.
                    repmenu = GetReportMenuSimple(sCommand);
                    break;
                case eReportTypes.Date:
                    // Date-menu buttons carry an empty start field ("##"): "Сегодня" ends at the
                    // current timestamp and "Вчера" at yesterday's date with no time part.
                    repmenu = GetReportMenuDate(sCommand);
                    InfoText = "Выберите дату:";
                    break;
                case eReportTypes.Period:
                    repmenu = GetReportMenuPeriod(sCommand);
                    InfoText = "Выберите период:";
                    break;
                default:
                    repmenu = null;
                    break;
            }

            InlineKeyboardMarkup keyboard = new InlineKeyboardMarkup(repmenu);

            await Bot.SendTextMessageAsync(
                ChatId, $"<b>{rep.Name}</b> \n " +
                InfoText, parseMode: Telegram.Bot.Types.Enums.ParseMode.Html, replyMarkup: keyboard);
        }
        #endregion

        #region ReportExec
        async private void ReportExec(IEnumerable<cTUser> Receivers, cRep rep, string[] CommParams)
        {
            //Формируем отчета и высылаем получателю
            int repID = BotParams.ReportsCol.IndexOf(rep) + 1;
            string ErrorText = "";
            long chatID;

            // Each receiver is checked separately, so in scheduled mailings users picked by
            // mailing roles still need a role shared with the report itself.
            foreach (cTUser user in Receivers)
            {
                chatID = user.id;
                if (!GetGrant(user.Roles, rep.Roles))
                {
                    await Bot.SendTextMessageAsync(chatID, "🔒 Доступ запрещен!");
                }
                else
                {
                    if (repID > MaxReportID)
                    {
                        await Bot.SendTextMessageAsync(chatID, "Доступ ограничен. Необходимо расширить лицензию!");
                        clsStat.AddLog(string.Format("Отчет \"{0}\", доступ ограничен",
                            rep.Name), true);
                    }
                    else
                    {
                        string oFile = "", oName = "", capt = "";
                        // CreateRep fills the caption, display name and temporary file path; on
                        // failure only ErrorText is used.
                        if (clsStat.CreateRep(out capt, out oName,out oFile, rep, CommParams, user, repID, out ErrorText, BotParams))
                        {
                            await Bot.SendChatActionAsync(chatID, ChatAction.UploadDocument);
                            // The file is opened read-only and the using block closes it before
                            // File.Delete, so the temporary file is removed after upload.
                            using (var fileDoc = new FileStream(oFile, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read))
                            {
                                await Bot.SendDocumentAsync(chatID, new FileToSend(oName, fileDoc), capt);
                            }
                            File.Delete(oFile);
                            clsStat.AddLog(string.Format("Отчет \"{0}\" отправлен {1} ({2})", rep.Name, user.Name, user.id),
                                BotParams.LogEvents);
                        }
                        else
                        {
                            await Bot.SendTextMessageAsync(chatID, "Произошла ошибка!");
                            clsStat.AddLog(string.Format("Ошибка формирования отчета \"{0}\", пользователь {1} ({2}) - {3}",
                                rep.Name, user.Name, user.id, ErrorText), true);
                        }
                    }
                }
            }
        }
        #endregion

        #region RequestExec
        /// <summary>
        /// Runs the request once and sends the same result to every receiver; the chosen backend
        /// depends on the info base type, with a missing info base falling to ProcessRequestTo1CD.
        /// </summary>
        async private void RequestExec(IEnumerable<cTUser> Receivers, cReq req)
        {
            //Формируем результат и высылаем получателю
            DateTime d = DateTime.Now;
            dynamic[] Vals = null;
            bool bEmptyResult = false;
            bool Result = false;
            string ErrorText = "";
            if (req.InfoBase?.IBType == eIBTypes.logdb)
            {
                Result = clsStat.ProcessRequestToLGD(out Vals,req, out ErrorText, out bEmptyResult);
            }
            else
            {
                Result = clsStat.ProcessRequestTo1CD(out Vals, req, out ErrorText, out bEmptyResult);
            }

            foreach (cTUser user in Receivers)
            {
                long chatID = user.id;
                if (Result)
                {
                    try
                    {
                        // The empty-result template is used only when it is non-empty; otherwise
                        // the normal template is formatted with whatever Vals holds.
                        if (bEmptyResult && req.EmptyResultTemplate != String.Empty)
                        {
                            await Bot.SendTextMessageAsync(chatID, string.Format(req.EmptyResultTemplate));
                        }
                        else
                        {
                            // Vals fills the {0},{1}… placeholders; a placeholder beyond the array
                            // length throws FormatException, which is caught below for that
                            // receiver. An empty formatted string sends nothing.
                            string s = string.Format(req.ResultTemplate, Vals);
                            if (s != String.Empty)
                            {
                                await Bot.SendTextMessageAsync(chatID, s);
                            }
                        }
                    }
                    catch (FormatException ex)
                    {
                        await Bot.SendTextMessageAsync(chatID, "Произошла ошибка!");
                        clsStat.AddLog(string.Format("Ошибка выполнения выборки \"{0}\", чат {1} - {2}", req.Name, chatID, ex.Message), true);
                    }
                }
                else
                {
                    await Bot.SendTextMessageAsync(chatID, "Произошла ошибка!");
                    clsStat.AddLog(string.Format("Ошибка выполнения выборки \"{0}\", чат {1} - {2}", req.Name, chatID, ErrorText), true);
                }
            }
            // Saving is skipped only when the result was flagged empty; the stored ResultArgs and
            // date land in a file named by the request UID under ParamsPath\ProcParams.
            if (!bEmptyResult)
            {
                req.ProcParams.ProcDate = d;
                req.ProcParams.ResultArgs = Vals;
                //Сохраняем параметры выполнения команды на диск
                clsStat.Serialize(req.ProcParams, $"{BotParams.ParamsPath}ProcParams\\{req.UID}");
            }
        }
        #endregion

        #region ProcTask
        /// <summary>
        /// Mails the task's report or request to users whose ';'-separated roles share any entry
        /// with the task's mailing roles, then records the run time on disk.
        /// </summary>
        private void ProcTask(cTask task)
        {
            //Обработчик выполнения действий по расписанию
            string[] Roles = task.MailingRoles.Split(';');
            IEnumerable<cTUser> UsersList = BotParams.UsersCol.Where(user => user.Roles.Split(';')
            .Intersect(Roles).Any()).ToList(); //Пользователи из отчета, учитываем права
            switch (task.ActionType)
            {
                case eTaskActionType.ProcReport:
                    // The report period is fixed to today: field 2 is today's date and field 3
                    // today at 23:59:59. Field 1 is empty because the report object is passed
                    // directly.
                    ReportExec(UsersList , (cRep)task.ActionObject, new string[] {
                    "RE","",
                    DateTime.Now.ToString("yyyyMMdd"),
                    string.Format("{0}235959", DateTime.Now.ToString("yyyyMMdd")) });
                    break;
                case eTaskActionType.ProcRequest:
                    RequestExec(UsersList, (cReq)task.ActionObject);
                    break;
            }
            //Устанавливаем дату выполнения
            task.ProcParams.ProcDate = DateTime.Now;
            clsStat.Serialize(task.ProcParams, $"{BotParams.ParamsPath}ProcParams\\{task.UID}");
        }
        #endregion

        #region GetUser
        /// <summary>
        /// Looks the Telegram user up by id; an unknown user is added with role "Все" and the whole
        /// settings object is saved immediately so the user survives restarts.
        /// </summary>
        private cTUser GetUser(User pTelegUser)
        {
            //получаем пользователя по telegram id
            //если пользователя нет в списке, добавляем как гостя
            cTUser User = BotParams.UsersCol.FirstOrDefault(usr => usr.id == pTelegUser.Id);
            if (User == null)
            {
                //выводим в лог нового пользователя
                User = new cTUser()
                {
                    id = pTelegUser.Id,
                    Name = $"{pTelegUser.FirstName} {pTelegUser.LastName}",
                    Roles = "Все" //Права телеграм
                };
                BotParams.UsersCol.Add(User);
                //Сохраняем данные
                clsStat.Serialize(BotParams, BotParamsPath + clsStat.ParamsFileName);
                clsStat.AddLog(string.Format("Создан пользователь {0}({1})", User.Name, User.id), BotParams.LogEvents);
            }
            return User;
        }
        #endregion

        #region GetGrant
        /// <summary>
        /// Grants access when the two ';'-separated role lists share at least one exact,
        /// case-sensitive entry. Example: "Все;Склад" against "Склад" is true, "склад" against
        /// "Склад" is false.
        /// </summary>
        private bool GetGrant(string UserRoles, string ObjectRoles)
        {
            string[] Roles1 = UserRoles.Split(';');
            string[] Roles2 = ObjectRoles.Split(';');

            return Roles1.Intersect(Roles2).Any();
        }
        #endregion

        #region GetReportMenu
        private InlineKeyboardButton[] GetReportMenuSimple(string sCommand)
        {
            return new[]{
                new InlineKeyboardButton("📄 Сформировать", sCommand)
            };
        }

        /// <summary>
        /// Three rows: today/yesterday, then four past full weeks, then three past full months, all
        /// with an empty start field.
        /// </summary>
        private InlineKeyboardButton[][] GetReportMenuDate(string sCommand)
        {
            InlineKeyboardButton[][] keyboard = new InlineKeyboardButton[3][];
            //Для одного дня
            keyboard[0] = new[]
            {
                new InlineKeyboardButton("Сегодня " + DateTime.Now.ToString("dd.MM"),sCommand + "##" +
                 DateTime.Now.ToString("yyyyMMddHHmmss")),
                new InlineKeyboardButton("Вчера " + DateTime.Now.AddDays(-1).ToString("dd.MM"),sCommand + "##" +
                 DateTime.Now.AddDays(-1).ToString("yyyyMMdd")),
            };
            //Отчеты за неделю
            keyboard[1] = GetReportMenuWeeks(sCommand, false, 4);
            //Отчеты за месяц
            keyboard[2] = GetReportMenuMonths(sCommand, false, 3);
            return keyboard;
        }

        /// <summary>
        /// Three rows with both bounds: today and yesterday, then the current week plus two past
        /// weeks, then the current month plus two past months.
        /// </summary>
        private InlineKeyboardButton[][] GetReportMenuPeriod(string sCommand)
        {
            InlineKeyboardButton[][] keyboard = new InlineKeyboardButton[3][];
            keyboard[0] = new[] {
                new InlineKeyboardButton("Сегодня " + DateTime.Now.ToString("dd.MM") ,sCommand + "#" +
                 DateTime.Now.ToString("yyyyMMdd")+"#"+DateTime.Now.ToString("yyyyMMddHHmmss")),
                new InlineKeyboardButton("Вчера " + DateTime.Now.AddDays(-1).ToString("dd.MM"), sCommand + "#" +
                 DateTime.Now.AddDays(-1).ToString("yyyyMMdd") + "#" + DateTime.Now.AddDays(-1).ToString("yyyyMMdd") + "235959"),
            };
            //Неделя так неделя
            keyboard[1] = GetReportMenuWeeks(sCommand, true, 3);
            //Месяц, так месяц
            keyboard[2] = GetReportMenuMonths(sCommand, true, 3);
            return keyboard;
        }

        private InlineKeyboardButton[] GetReportMenuWeeks(string sCommand, bool bPeriod, int Count)
        {
            //Генерируем кнопки недельных отчетов
            InlineKeyboardButton[] keyboard = new InlineKeyboardButton[Count];
            //Определяем дату начала недели
            DateTime d1 = DateTime.Now;
            // ((DayOfWeek + 6) % 7) counts days since Monday. Example: Wednesday (3) gives 2, so
            // two days back; Sunday (0) gives 6.
            DateTime dBegin = d1.Date.AddDays(((int)d1.DayOfWeek + 6) % 7 * -1);
            DateTime dEnd = d1;
            // Without bPeriod the first button is the previous full week: Monday 00:00 up to one
            // tick before the next Monday.
            if (!bPeriod)
            {//Переходим к прошлым неделям
                dBegin = dBegin.AddDays(-7d);
                dEnd = dBegin.AddDays(7d).AddTicks(-1L);
            }
            string sCaption = string.Empty;
            string sCaptionEnd = string.Empty;
            string sCommPeriod1 = string.Empty;
            string sCommPeriod2 = string.Empty;
            for (int i = 0; i < Count; i++)
            {
                if (bPeriod)
                {
                    // Only period buttons get a start date and a "d.M-" caption prefix; otherwise
                    // the caption is just the end date and the start field stays empty.
                    sCaption = string.Format("{0}.{1}-", dBegin.Day, dBegin.Month);
                    sCommPeriod1 = dBegin.ToString("yyyyMMdd");
                }
                sCaptionEnd = dEnd.ToString("dd.MM");
                // The end is always written as the end date's day plus "235959", so the
                // current-week button ends at the end of today.
                sCommPeriod2 = dEnd.ToString("yyyyMMdd") + "235959";
                keyboard[i] = new InlineKeyboardButton(sCaption + sCaptionEnd, 
                    $"{sCommand}#{sCommPeriod1}#{sCommPeriod2}");
                // Steps back one week and recomputes dEnd from the new start, so after the first
                // button every end is a Sunday.
                dBegin = dBegin.AddDays(-7d);
                dEnd = dBegin.AddDays(7d).AddTicks(-1L);
            }
            return keyboard;
        }

        private InlineKeyboardButton[] GetReportMenuMonths(string sCommand, bool bPeriod, int Count)
        {
            //Генерируем кнопки месячных отчетов
            InlineKeyboardButton[] keyboard = new InlineKeyboardButton[Count];
            //Определяем дату начала месяца
            DateTime d1 = DateTime.Now;
            // Moves back Day-1 days to the first of the current month. Example: the 17th goes back
            // 16 days.
            DateTime dBegin = d1.Date.AddDays((d1.Day - 1) * -1);
            DateTime dEnd = d1;
            if (!bPeriod)
            {//Переходим к прошлым месяцам
                dBegin = dBegin.AddMonths(-1);
                dEnd = dBegin.AddMonths(1).AddTicks(-1L);
            }
            string sCaption = string.Empty;
            string sCaptionEnd = string.Empty;
            string sCommPeriod1 = string.Empty;
            string sCommPeriod2 = string.Empty;
            for (int i = 0; i < Count; i++)
            {
                if (bPeriod)
                {
                    sCommPeriod1 = dBegin.ToString("yyyyMMdd");
                }
                // "MMMM" gives the full month name in the current culture, so captions depend on
                // the service's locale.
                sCaptionEnd = dEnd.ToString("MMMM");
                sCommPeriod2 = dEnd.ToString("yyyyMMdd") + "235959";
                keyboard[i] = new InlineKeyboardButton(sCaption + sCaptionEnd,
                    string.Format("{0}#{1}#{2}", sCommand, sCommPeriod1, sCommPeriod2));
                // The end is recomputed as one tick before the next month's first day, giving each
                // month's last day regardless of its length.
                dBegin = dBegin.AddMonths(-1);
                dEnd = dBegin.AddMonths(1).AddTicks(-1L);
            }
            return keyboard;
        }

        private InlineKeyboardButton[] GetReportMenuQuarters(string sCommand, bool bPeriod, int Count)
        {
            //Генерируем кнопки квартальных отчетов
            InlineKeyboardButton[] keyboard = new InlineKeyboardButton[Count];
            //Определяем дату начала квартала
            DateTime d1 = DateTime.Now;
            // Without bPeriod the reference point starts three months back, so the first button
            // ends at the close of an earlier quarter.
            if (!bPeriod)
            { //Будем показывать кнопки за - 3 , - 6, - 9 месяцев
                d1 = d1.AddMonths(-3);
            }
            DateTime dBegin;
            DateTime dEnd;
            string sCaption = string.Empty;
            string sCaptionEnd = string.Empty;
            string sCommPeriod1 = string.Empty;
            string sCommPeriod2 = string.Empty;
            int n;
            for (int i = 0; i < Count; i++)
            {
                // n is the first month of d1's quarter. Example: May gives 4, so dBegin is 1 April
                // and dEnd one tick earlier, 31 March 23:59:59.
                if (d1.Month <= 3)
                { n = 1; } else if (d1.Month <= 6)
                { n = 4; } else if (d1.Month <= 9)
                { n = 7; } else
                { n = 10; }
                dBegin = new DateTime(d1.Year, n, 1);
                dEnd = dBegin.AddTicks(-1L);
                if (bPeriod)
                {
                    sCaption = $"01.{dEnd.AddMonths(-3).ToString("MM")}-";
                    sCommPeriod1 = dEnd.AddMonths(-3).ToString("yyyyMMdd");
                }
                sCaptionEnd = dEnd.ToString("dd.MM");
                sCommPeriod2 = dEnd.ToString("yyyyMMdd");
                keyboard[i] = new InlineKeyboardButton(sCaption + sCaptionEnd,
                    string.Format("{0}#{1}#{2}", sCommand, sCommPeriod1, sCommPeriod2));
                d1 = d1.AddMonths(-3);
            }
            return keyboard;
        }
        #endregion

        #endregion

        #region Sheduled

        /// <summary>
        /// Each tick checks every active task against its weekday flags, time window and interval,
        /// and runs those that are due.
        /// </summary>
        public void ScheduleProc(Object source, ElapsedEventArgs e)
        {
            // The timer is on when a tick arrives, so this turns it off for the duration of the
            // run and the finally block turns it back on even after an exception.
            timer.Enabled = !timer.Enabled;
            try
            {
                IEnumerable<cTask> TasksList = BotParams.TasksCol.Where(t => t.IsActive);
                DateTime TimeNow = DateTime.Now;

                bool bProc = false;
                TimeSpan tsTemp;
                foreach (cTask task in TasksList)
                {
                    // WeekShedule is indexed Monday=0 … Sunday=6 via the same shift as the week
                    // menu; the time window is inclusive at both ends.
                    if (task.WeekShedule[((int)TimeNow.DayOfWeek + 6) % 7] && (task.tsStart <= TimeNow.TimeOfDay 
                        && TimeNow.TimeOfDay <= task.tsEnd))
                    {
                        //Если номер интервала не равен 0, то в него ставится интервал в минутах
                        bProc = false;
                        // Elapsed time since the last recorded run; ProcTask updates ProcDate
                        // after each run, which restarts this count.
                        tsTemp = TimeNow - task.ProcParams.ProcDate;
                        if (task.interval == 0)
                        {//Выполнение 1 раз в сутки
                            // interval 0 means daily: a task last run Monday 09:00 becomes due
                            // again at Tuesday 09:00 or later if inside its window.
                            if (tsTemp.TotalDays >= 1)
                            {
                                bProc = true;
                            }
                        }
                        else
                        {//Проверяем истекшие минуты
                            // Otherwise interval is minutes. Example: interval 30, last run 10:00,
                            // a tick at 10:30:03 runs it; at 10:29 it waits.
                            if (tsTemp.TotalMinutes >= task.interval)
                            {
                                bProc = true;
                            }
                        }
                        if (bProc)
                        {
                            ProcTask(task);
                        }

                    }
                }
            }
            finally
            {
                timer.Enabled = !timer.Enabled;
            }
        }
        #endregion
    }
}
