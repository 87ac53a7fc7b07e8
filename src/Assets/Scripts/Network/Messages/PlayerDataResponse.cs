using System;

namespace Assets.Scripts.Network.Messages
{
    /// <summary>
    /// Payload of "players_waiting": the number of players waiting for each requested role.
    /// </summary>
    [Serializable]
    public class PlayerDataResponse : IGameMessage
    {
        public int attackerWaiting;
        public int defenderWaiting;
        public int eitherWaiting;
    }
}
