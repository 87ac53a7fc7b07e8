// Stand-in for the game server: a plain TCP server on 127.0.0.1 that answers the game's clients
// from what they send. It logs what it receives. Clients send JSON objects back to back; each reply
// goes out as a batch: every message followed by CRLF, then "<EOF>".
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public class Settings
{
    public int Port = 53195;
    public string AccountsFile = Path.Combine(AppContext.BaseDirectory, "accounts.txt");
    public bool GameEnabled = true;
    public long GameVersion = 1;
    public string Comments = "A new version of the game is out. Please download it.";
    public string NotEnabledComments = "The game is closed for now. Please come back later.";
    public string DownloadUrl = "http://127.0.0.1/download";
    public int? Seed;

    public static Settings Parse(string[] args)
    {
        var s = new Settings();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": s.Port = int.Parse(args[++i]); break;
                case "--accounts": s.AccountsFile = args[++i]; break;
                case "--disabled": s.GameEnabled = false; break;
                case "--version": s.GameVersion = long.Parse(args[++i]); break;
                case "--url": s.DownloadUrl = args[++i]; break;
                case "--seed": s.Seed = int.Parse(args[++i]); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return s;
    }
}

public class Connection
{
    readonly TcpClient tcp;
    readonly List<JsonObject> outbox = new();
    public int Id;
    public string Name;
    public string Mode;
    public bool Debug, Loaded;
    public Game Game;

    public Connection(TcpClient tcp)
    {
        this.tcp = tcp;
        new Thread(Write) { IsBackground = true }.Start();
    }

    public NetworkStream Stream => tcp.GetStream();
    public bool Open => tcp.Connected;

    public void Send(params JsonObject[] messages)
    {
        lock (outbox) { outbox.AddRange(messages); Monitor.Pulse(outbox); }
    }

    /// <summary>What is queued goes out as one batch; batches are kept apart, so that a read holds one.</summary>
    void Write()
    {
        try
        {
            while (true)
            {
                JsonObject[] batch;
                lock (outbox)
                {
                    while (outbox.Count == 0) Monitor.Wait(outbox);
                    batch = outbox.ToArray();
                    outbox.Clear();
                }
                var text = new StringBuilder();
                foreach (JsonObject m in batch) text.Append(m.ToJsonString()).Append("\r\n");
                text.Append("<EOF>");
                byte[] bytes = Encoding.ASCII.GetBytes(text.ToString());
                Stream.Write(bytes, 0, bytes.Length);
                Thread.Sleep(40);
            }
        }
        catch (Exception) { }
    }

    public void Close() => tcp.Close();
}

public partial class Server
{
    public const string AiName = "Station AI";
    /// <summary>How many attacker avatars the example's station holds.</summary>
    public const int AttackerTypes = 2;
    public const int NodeCount = 10;
    /// <summary>The example station's crowd: kinds of commuter, wander points (one in each node and
    /// Outside), trains with their doors and platforms, and ticket booths.</summary>
    public const int CrowdTypes = 14, WanderPoints = NodeCount + 1, Trains = 3, DoorsPerTrain = 2, Booths = 3;

    readonly Settings settings;
    readonly TcpListener listener;
    readonly List<Connection> waiting = new();
    readonly List<Connection> connections = new();
    internal readonly object sync = new();
    readonly Random random;
    int nextId = 1;

    public Server(Settings settings)
    {
        this.settings = settings;
        random = settings.Seed is int seed ? new Random(seed) : new Random();
        listener = new TcpListener(IPAddress.Loopback, settings.Port);
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public void Start()
    {
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
        Log("listening on 127.0.0.1:" + Port);
    }

    /// <summary>Stops listening and closes its clients' connections, which ends their games.</summary>
    public void Stop()
    {
        listener.Stop();
        lock (sync) connections.ForEach(c => c.Close());
    }

    static void Log(string line) => Console.WriteLine("[server] " + line);

    void Accept()
    {
        try
        {
            while (true)
            {
                var c = new Connection(listener.AcceptTcpClient());
                lock (sync) connections.Add(c);
                new Thread(() => Read(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { }
    }

    void Read(Connection c)
    {
        var buffer = new byte[4096];
        var pending = new StringBuilder();
        try
        {
            int n;
            while ((n = c.Stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                pending.Append(Encoding.ASCII.GetString(buffer, 0, n));
                foreach (string json in SplitObjects(pending))
                {
                    Log("received " + json);
                    try
                    {
                        if (JsonNode.Parse(json) is JsonObject m)
                            lock (sync) Handle(c, m);
                    }
                    catch (Exception e) { Log("bad message: " + e.Message); }
                }
            }
        }
        catch (Exception) { }
        lock (sync)
        {
            waiting.Remove(c);
            connections.Remove(c);
        }
        c.Close();
    }

    /// <summary>Takes the whole JSON objects off the front of the text, leaving a partial one.</summary>
    public static List<string> SplitObjects(StringBuilder text)
    {
        var found = new List<string>();
        string s = text.ToString();
        int depth = 0, start = -1, consumed = 0;
        bool inString = false, escaped = false;
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            if (inString)
            {
                if (escaped) escaped = false;
                else if (ch == '\\') escaped = true;
                else if (ch == '"') inString = false;
                continue;
            }
            if (ch == '"') inString = true;
            else if (ch == '{') { if (depth++ == 0) start = i; }
            else if (ch == '}' && depth > 0 && --depth == 0)
            {
                found.Add(s.Substring(start, i - start + 1));
                consumed = i + 1;
            }
        }
        text.Remove(0, depth == 0 ? s.Length : consumed);
        return found;
    }

    void Handle(Connection c, JsonObject m)
    {
        switch ((string)m["type"])
        {
            case "LOGINUP": LogIn(c, (string)m["username"], (string)m["password"]); break;
            case "DATA_REQUEST":
                c.Send(new JsonObject
                {
                    ["type"] = "players_waiting",
                    ["attackerWaiting"] = waiting.Count(w => w.Mode == "ATTACKER"),
                    ["defenderWaiting"] = waiting.Count(w => w.Mode == "DEFENDER"),
                    ["eitherWaiting"] = waiting.Count(w => w.Mode == "EITHER"),
                });
                break;
            case "LOGIN":
                c.Name = (string)m["name"];
                c.Mode = (string)m["desiredPlayMode"] ?? "EITHER";
                c.Debug = (bool?)m["isDebug"] ?? false;
                if ((bool?)m["playingAgainstAi"] ?? false) StartGame(c, null);
                else Pair(c);
                break;
            default:
                c.Game?.Handle(c, m);
                break;
        }
    }

    void LogIn(Connection c, string name, string passwordHash)
    {
        string[] account = File.ReadLines(settings.AccountsFile)
            .Where(l => !l.StartsWith("#"))
            .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .FirstOrDefault(a => a.Length == 3 && a[0] == name && a[1] == passwordHash);
        c.Send(new JsonObject
        {
            ["type"] = "login_result",
            ["succesfulLogin"] = account != null,
            ["highScore"] = account != null ? int.Parse(account[2]) : 0,
            ["gameEnabled"] = settings.GameEnabled,
            ["currentGameVersion"] = settings.GameVersion,
            ["comments"] = settings.Comments,
            ["notEnabledComments"] = settings.NotEnabledComments,
            ["updateDownloadURL"] = settings.DownloadUrl,
        });
    }

    static bool Fits(string a, string b) => a == "EITHER" || b == "EITHER" || a != b;

    void Pair(Connection c)
    {
        Connection partner = waiting.FirstOrDefault(w => w != c && w.Open && w.Debug == c.Debug && Fits(w.Mode, c.Mode));
        if (partner == null)
        {
            if (!waiting.Contains(c)) waiting.Add(c);
            return;
        }
        waiting.Remove(partner);
        // The one who asked to attack attacks; of two who'd play either side, the first to wait.
        bool partnerAttacks = partner.Mode == "ATTACKER" || c.Mode == "DEFENDER" || partner.Mode == c.Mode;
        StartGame(partnerAttacks ? partner : c, partnerAttacks ? c : partner);
    }

    /// <summary>A game of the attacker and defender; without a second client, the server's AI is the other player.</summary>
    void StartGame(Connection first, Connection second)
    {
        first.Id = nextId++;
        int secondId = nextId++;
        if (second != null) second.Id = secondId;
        bool firstAttacks = second != null || first.Mode != "DEFENDER";
        var game = new Game(this, first, second, secondId, firstAttacks, random);
        first.Game = game;
        if (second != null) second.Game = game;
        game.SendAll(new JsonObject
        {
            ["type"] = "start_game",
            ["playerOne"] = first.Name,
            ["playerTwo"] = second?.Name ?? AiName,
            ["playerOneID"] = first.Id,
            ["playerTwoID"] = secondId,
            ["attackerType"] = game.AttackerType,
        });
        Log($"game started: {first.Name} ({first.Id}) and {second?.Name ?? AiName} ({secondId})");
    }
}
