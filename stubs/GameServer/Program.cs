// Stand-in for the game server: starts it with the options given (see README) and runs until stopped.
using GameServer;

var server = new Server(Settings.Parse(args));
server.Start();
Thread.Sleep(Timeout.Infinite);
