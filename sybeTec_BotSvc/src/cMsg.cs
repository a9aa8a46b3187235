/*
 * Plain data holder pairing a chat id, message text and a user.
 */
using sybeTec_Classes;

namespace sybeTec_BotSvc
{
    public class cMsg
    {
        public long ChatId;
        public string Text;
        public cTUser User;
    }
}
