using System.Threading;

namespace sybeTec_BotSvc
{
    public static class Program
    {
        public static void Main()
        {
            var Bot = new cORBot();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
