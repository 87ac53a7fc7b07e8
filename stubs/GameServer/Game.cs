// Stand-in for the game server: one game's turns between an attacker and a defender, either of
// whom may be the server's AI, played on the client that plays against it.
using System.Text.Json.Nodes;

namespace GameServer;

public partial class Game
{
    class Side
    {
        public int Id, Node;
        public string Name;
        public Connection Client;
        public bool Acted, Arrived, Bombing;
    }

    readonly Server server;
    readonly Side attacker, defender;
    readonly List<Connection> clients = new();
    readonly Random random;
    int turn = 1, countdown = 2;
    bool over;
    public readonly int AttackerType;

    public Game(Server server, Connection first, Connection second, int secondId, bool firstAttacks, Random random)
    {
        this.server = server;
        this.random = random;
        clients.Add(first);
        if (second != null) clients.Add(second);
        var one = new Side { Id = first.Id, Name = first.Name, Client = first };
        var two = new Side { Id = secondId, Name = second?.Name ?? Server.AiName, Client = second };
        attacker = firstAttacks ? one : two;
        defender = firstAttacks ? two : one;
        attacker.Node = random.Next(1, Server.NodeCount + 1);
        do defender.Node = random.Next(1, Server.NodeCount + 1); while (defender.Node == attacker.Node);
        AttackerType = random.Next(Server.AttackerTypes);
    }

    public void SendAll(params JsonObject[] messages)
    {
        foreach (Connection c in clients) c.Send(messages);
    }

    void SendLoaded(params JsonObject[] messages)
    {
        foreach (Connection c in clients) if (c.Loaded) c.Send(messages);
    }

    /// <summary>The player the message speaks for: the AI's when the client says so.</summary>
    Side Sender(Connection c, JsonObject m)
    {
        if ((bool?)m["isSenderAi"] ?? false) return attacker.Client == null ? attacker : defender.Client == null ? defender : Own(c);
        return Own(c);
    }

    Side Own(Connection c) => attacker.Client == c ? attacker : defender;

    public void Handle(Connection c, JsonObject m)
    {
        if (over) return;
        switch ((string)m["type"])
        {
            case "LOADED":
                c.Loaded = true;
                Side me = Own(c), enemy = me == attacker ? defender : attacker;
                c.Send(new JsonObject
                {
                    ["type"] = "game_data",
                    ["playerId"] = me.Id,
                    ["enemyId"] = enemy.Id,
                    ["playerName"] = me.Name,
                    ["enemyName"] = enemy.Name,
                    ["playerLocation"] = me.Node,
                    ["enemyLocation"] = enemy.Node,
                    ["attacker"] = me == attacker,
                    ["attackerType"] = AttackerType,
                    ["aiName"] = Server.AiName,
                }, TurnState());
                Loaded(c);
                break;
            case "ACTION":
                int? id = (int?)m["playerId"];
                Side actor = id == attacker.Id ? attacker : id == defender.Id ? defender : Sender(c, m);
                actor.Acted = true;
                if ((string)m["actionType"] == "BOMB")
                {
                    actor.Bombing = true;
                    SendLoaded(new JsonObject { ["type"] = "player_bomb", ["id"] = actor.Id });
                }
                else
                {
                    actor.Node = (int?)m["nodeIndex"] ?? actor.Node;
                    SendLoaded(new JsonObject
                    {
                        ["type"] = "player_move",
                        ["id"] = actor.Id,
                        ["destX"] = m["destX"]?.DeepClone(),
                        ["destY"] = m["destY"]?.DeepClone(),
                        ["destZ"] = m["destZ"]?.DeepClone(),
                    });
                }
                break;
            case "ARRIVAL":
                Sender(c, m).Arrived = true;
                if (attacker.Acted && attacker.Arrived && defender.Acted && defender.Arrived) EndTurn();
                break;
            default:
                Other(c, m);
                break;
        }
    }

    JsonObject TurnState() => new JsonObject { ["type"] = "turn_state", ["turn"] = turn, ["countdown"] = countdown, ["attackerTurn"] = true };

    void EndTurn()
    {
        foreach (Side s in new[] { attacker, defender }) s.Acted = s.Arrived = false;
        if (defender.Node == attacker.Node) GameOver(defender, false);
        else if (attacker.Bombing && --countdown == 0) GameOver(attacker, true);
        else
        {
            turn++;
            SendLoaded(TurnState());
        }
    }

    void GameOver(Side winner, bool attackerWon)
    {
        over = true;
        SendLoaded(new JsonObject { ["type"] = "game_over", ["winnerID"] = winner.Id, ["attacker_won"] = attackerWon });
    }

    partial void Loaded(Connection c);
    partial void Other(Connection c, JsonObject m);
}
