using System;

namespace Assets.Scripts.Network.Messages
{
    /// <summary>
    /// Payload of "player_bomb". It carries only the id.
    /// </summary>
    [Serializable]
    public class PlayerBombingMessage : IGameMessage
    {
        public int id;
    }
}
