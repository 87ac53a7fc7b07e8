/*
 * Shared string constants: names of objects looked up in scenes, a crowd agent name, and the
 * eleven node names in a fixed order.
 */
namespace Assets.Scripts
{
    public class Names
    {
        public const string CAMERA = "P1Camera";
        public const string GAME_CLIENT = "GameSessionClient";
        public const string NODES_CONTAINER = "Nodes";
        public const string CROWD_AGENT = "crowdagent";
        public static readonly string[] NODES = { "Outside", "Waiting Floor 1", "Ticketing Hall", "Platform 1", "Bar", "Platform 2",
            "Platform 3", "Platform 4", "Waiting Floor 2", "Restaurant", "Underground" };

    }
}
