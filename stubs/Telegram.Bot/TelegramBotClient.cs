// ЗАГЛУШКА: замена клиента Telegram.Bot со старым событийным API, которым пользуется cORBot
// (в реестре есть только Telegram.Bot 22.x без этих членов). Сервер Telegram заменяет консоль:
//   строка "<id пользователя> <текст>" - сообщение этого пользователя в его личном чате (id чата = id пользователя);
//   строка "<id пользователя>" - сообщение без текста (фото, стикер и т.п.);
//   строка "button <id пользователя> <данные>" - нажатие этим пользователем inline-кнопки с этими данными.
// Каждая отправка печатает id чата и текст, затем клавиатуру: обычные кнопки - текстом, inline-кнопки - текстом и данными.
// Обновления читаются только после StartReceiving; конец ввода завершает прием, но не программу.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Telegram.Bot.Args;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Types.ReplyMarkups;

namespace Telegram.Bot
{
    public class TelegramBotClient
    {
        private static readonly object ConsoleLock = new object();
        private readonly long botId;
        private int callbackQueryCount;

        public event EventHandler<MessageEventArgs> OnMessage;
#pragma warning disable CS0067 // в консоли нет таких обновлений
        public event EventHandler<MessageEventArgs> OnMessageEdited;
        public event EventHandler<InlineQueryEventArgs> OnInlineQuery;
        public event EventHandler<ChosenInlineResultEventArgs> OnInlineResultChosen;
#pragma warning restore CS0067
        public event EventHandler<CallbackQueryEventArgs> OnCallbackQuery;
        public event EventHandler<ReceiveErrorEventArgs> OnReceiveError;

        public TelegramBotClient(string token)
        {
            // Как и настоящий клиент: цифры, двоеточие, остальное
            var match = Regex.Match(token ?? string.Empty, @"^(\d+):(.+)$");
            if (!match.Success || !long.TryParse(match.Groups[1].Value, out botId))
                throw new ArgumentException("Invalid format of API token", nameof(token));
        }

        public Task<User> GetMeAsync() => Task.FromResult(new User { Id = botId, FirstName = "Bot", LastName = botId.ToString() });

        public void StartReceiving()
        {
            new Thread(Receive) { IsBackground = true }.Start();
        }

        private void Receive()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                bool isButton = parts[0] == "button";
                if (isButton)
                    parts = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, 2) : new string[0];
                if ((isButton && parts.Length < 2) || !long.TryParse(parts.FirstOrDefault(), out long userId))
                {
                    if (line.Trim() != string.Empty)
                        OnReceiveError?.Invoke(this, new ReceiveErrorEventArgs());
                    continue;
                }
                var from = new User { Id = userId, FirstName = "User", LastName = userId.ToString() };
                var message = new Message { Chat = new Chat { Id = userId }, From = from, Text = isButton || parts.Length < 2 ? null : parts[1] };
                if (isButton)
                {
                    var query = new CallbackQuery { Id = (++callbackQueryCount).ToString(), From = from, Message = message, Data = parts[1] };
                    OnCallbackQuery?.Invoke(this, new CallbackQueryEventArgs(query));
                }
                else
                    OnMessage?.Invoke(this, new MessageEventArgs(message));
            }
        }

        public Task<Message> SendTextMessageAsync(long chatId, string text, ParseMode parseMode = ParseMode.Default, IReplyMarkup replyMarkup = null)
        {
            Print($"{chatId}: {text}" + (replyMarkup == null ? string.Empty : Environment.NewLine + replyMarkup));
            return Task.FromResult(new Message { Chat = new Chat { Id = chatId }, Text = text });
        }

        public Task<bool> SendChatActionAsync(long chatId, ChatAction chatAction)
        {
            Print($"{chatId}: action {chatAction}");
            return Task.FromResult(true);
        }

        public Task<Message> SendDocumentAsync(long chatId, FileToSend document, string caption = "")
        {
            var content = new MemoryStream();
            document.Content.CopyTo(content);
            Print($"{chatId}: document {document.Filename} \"{caption}\" {content.Length} bytes" + Environment.NewLine
                + Encoding.UTF8.GetString(content.ToArray()));
            return Task.FromResult(new Message { Chat = new Chat { Id = chatId }, Text = caption });
        }

        public Task<bool> AnswerCallbackQueryAsync(string callbackQueryId, string text = null)
        {
            Print($"answer {callbackQueryId}: {text}");
            return Task.FromResult(true);
        }

        private static void Print(string text)
        {
            lock (ConsoleLock)
                Console.WriteLine(text);
        }
    }
}

namespace Telegram.Bot.Args
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(Message message) { Message = message; }
        public Message Message { get; }
    }

    public class CallbackQueryEventArgs : EventArgs
    {
        public CallbackQueryEventArgs(CallbackQuery callbackQuery) { CallbackQuery = callbackQuery; }
        public CallbackQuery CallbackQuery { get; }
    }

    public class InlineQueryEventArgs : EventArgs { }

    public class ChosenInlineResultEventArgs : EventArgs
    {
        public ChosenInlineResult ChosenInlineResult { get; set; }
    }

    public class ReceiveErrorEventArgs : EventArgs { }
}

namespace Telegram.Bot.Types
{
    public class User
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class Chat
    {
        public long Id { get; set; }
    }

    public class Message
    {
        public Chat Chat { get; set; }
        public User From { get; set; }
        public string Text { get; set; }
    }

    public class CallbackQuery
    {
        public string Id { get; set; }
        public User From { get; set; }
        public Message Message { get; set; }
        public string Data { get; set; }
    }

    public class ChosenInlineResult
    {
        public string ResultId { get; set; }
    }

    public class FileToSend
    {
        public FileToSend(string filename, Stream content) { Filename = filename; Content = content; }
        public string Filename { get; }
        public Stream Content { get; }
    }
}

namespace Telegram.Bot.Types.Enums
{
    public enum ChatAction { Typing, UploadDocument }

    public enum ParseMode { Default, Html }
}

namespace Telegram.Bot.Types.ReplyMarkups
{
    public interface IReplyMarkup { }

    internal static class KeyboardText
    {
        /// <summary>Клавиатура по строкам, кнопки через пробел</summary>
        public static string Of(object[][] rows) => string.Join(Environment.NewLine, rows.Select(row => "  " + string.Join(" ", row)));
    }

    public class KeyboardButton
    {
        public KeyboardButton(string text) { Text = text; }
        public string Text { get; }
        public override string ToString() => $"[{Text}]";
    }

    public class ReplyKeyboardMarkup : IReplyMarkup
    {
        private readonly KeyboardButton[][] keyboard;

        public ReplyKeyboardMarkup(KeyboardButton[] keyboardRow, bool resizeKeyboard = false, bool oneTimeKeyboard = false)
            : this(new[] { keyboardRow }, resizeKeyboard, oneTimeKeyboard) { }

        public ReplyKeyboardMarkup(KeyboardButton[][] keyboard, bool resizeKeyboard = false, bool oneTimeKeyboard = false)
        {
            this.keyboard = keyboard;
        }

        public override string ToString() => KeyboardText.Of(keyboard);
    }

    public class InlineKeyboardButton
    {
        public InlineKeyboardButton(string text, string callbackData) { Text = text; CallbackData = callbackData; }
        public string Text { get; }
        public string CallbackData { get; }
        public override string ToString() => $"[{Text} | {CallbackData}]";
    }

    public class InlineKeyboardMarkup : IReplyMarkup
    {
        private readonly InlineKeyboardButton[][] inlineKeyboard;

        public InlineKeyboardMarkup(InlineKeyboardButton[] inlineKeyboardRow) : this(new[] { inlineKeyboardRow }) { }

        public InlineKeyboardMarkup(InlineKeyboardButton[][] inlineKeyboard) { this.inlineKeyboard = inlineKeyboard; }

        public override string ToString() => KeyboardText.Of(inlineKeyboard);
    }
}
