using Assets.Scripts.Network.Messages;
using System;

namespace Assets.Scripts.Network.Messages
{
    /// <summary>
    /// "DATA_REQUEST" message. WaitingRoom sends it about once per second and reads
    /// PlayerDataResponse.
    /// </summary>
    [Serializable]
    public class PlayerDataRequest : IGameMessage
    {
        public PlayerDataRequest(string name)
        {
            this.name = name;
        }

        public string type = "DATA_REQUEST";
        public string name;
    }
}
