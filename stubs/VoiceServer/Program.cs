/*
 * Stand-in for the voice server program (not in the repo): hosts one voice session on 127.0.0.1.
 * Port: the first argument, else the "Port" setting in App.config.
 */
using System;
using System.Configuration;
using System.Threading;

namespace VoiceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"]);
            using (var server = new SocketServer(port))
            {
                new VoiceSession(server);
                server.Start();
                Console.WriteLine("Voice server stand-in listening on 127.0.0.1:" + server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
