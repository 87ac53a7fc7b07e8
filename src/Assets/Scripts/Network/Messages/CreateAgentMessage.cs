/*
 * Fields of a server "spawn_agent" message: an agent's start, goal, speed and identity.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class CreateAgentMessage : IGameMessage
    {
        public int spawnLoc;
        public int cAgent;
        public int goal;
        public float speed;
        public long identity;
    }
}
