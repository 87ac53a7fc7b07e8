// Stand-in for the game server, continued: the station's life in a game. It spawns the crowd, runs
// each client's trains from their reports and serves each client's ticket line from its booths.
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Game
{
    /// <summary>A client's ticket booths: which are serving, and whether a head customer waits for one.</summary>
    class Booths
    {
        public readonly bool[] Busy = new bool[Server.Booths];
        public int Waiting;
    }

    readonly List<Timer> timers = new();
    readonly Dictionary<Connection, Booths> booths = new();
    long nextAgent = 1;
    bool spawning;

    bool Running => !over && clients.Any(c => c.Open);

    /// <summary>Runs the action under the server's lock after the delay, while the game goes on.</summary>
    void After(int milliseconds, Action action)
    {
        Timer timer = null;
        timer = new Timer(_ =>
        {
            lock (server.sync)
            {
                timers.Remove(timer);
                timer.Dispose();
                if (Running) action();
            }
        });
        timers.Add(timer);
        timer.Change(milliseconds, Timeout.Infinite);
    }

    partial void Loaded(Connection c)
    {
        for (int train = 1; train <= Server.Trains; train++) c.Send(Train("trainInit", train));
        if (spawning) return;
        spawning = true;
        After(1000, SpawnAgent);
    }

    static JsonObject Train(string type, int train) => new JsonObject { ["type"] = type, ["train"] = train };

    double Speed() => 2 + 1.5 * random.NextDouble();

    /// <summary>A commuter now and then: to a wander point, to the train (-1) or to the ticket line (-2).</summary>
    void SpawnAgent()
    {
        int roll = random.Next(10);
        SendLoaded(new JsonObject
        {
            ["type"] = "spawn_agent",
            ["identity"] = nextAgent++,
            ["spawnLoc"] = random.Next(Server.WanderPoints),
            ["cAgent"] = random.Next(Server.CrowdTypes),
            ["goal"] = roll < 2 ? -1 : roll < 4 ? -2 : random.Next(Server.WanderPoints),
            ["speed"] = Speed(),
        });
        After(random.Next(500, 1500), SpawnAgent);
    }

    partial void Other(Connection c, JsonObject m)
    {
        string action = (string)m["actionType"];
        switch ((string)m["type"])
        {
            case "TRAIN":
                int train = (int?)m["train"] ?? 1;
                if (action == "INIT") c.Send(Train("trainPullInto", train));
                else if (action == "END_OF_LINE") c.Send(Train("trainInit", train));
                else if (action == "ARRIVED_AT_STATION")
                {
                    for (int i = random.Next(1, 4); i > 0; i--)
                        c.Send(new JsonObject
                        {
                            ["type"] = "spawn_train_agent",
                            ["identity"] = nextAgent++,
                            ["cAgent"] = random.Next(Server.CrowdTypes),
                            ["train"] = train,
                            ["door"] = random.Next(Server.DoorsPerTrain),
                            ["goal"] = random.Next(Server.WanderPoints),
                            ["speed"] = Speed(),
                        });
                    After(random.Next(4000, 8000), () => c.Send(Train("trainPullOutOf", train)));
                }
                break;
            case "TICKET_LINE":
                if (!booths.TryGetValue(c, out Booths line)) booths[c] = line = new Booths();
                if (action == "ON_CUSTOMER_AT_LINE_HEAD")
                {
                    line.Waiting++;
                    NextCustomer(c, line);
                }
                else if (action == "ON_CUSTOMER_ARRIVE_AT_BOOTH")
                {
                    int booth = (int?)m["boothNumber"] ?? 0;
                    After(random.Next(1000, 3000), () =>
                    {
                        c.Send(new JsonObject { ["type"] = "ticket_booth_send", ["booth_number"] = booth, ["customer_platform_destination"] = random.Next(Server.Trains) });
                        line.Busy[booth] = false;
                        NextCustomer(c, line);
                    });
                }
                break;
        }
    }

    /// <summary>Sends the customer at the line's head to a free booth, if one is free.</summary>
    static void NextCustomer(Connection c, Booths line)
    {
        int booth = Array.IndexOf(line.Busy, false);
        if (line.Waiting == 0 || booth < 0) return;
        line.Waiting--;
        line.Busy[booth] = true;
        c.Send(new JsonObject { ["type"] = "ticket_booth_next_customer", ["booth_number"] = booth });
    }
}
