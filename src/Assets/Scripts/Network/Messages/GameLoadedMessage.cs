/*
 * Outgoing notice tagged "LOADED" that carries nothing but its type.
 */
using Assets.Scripts.Network.Messages;
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class GameLoadedMessage : IGameMessage
    {
        public string type = "LOADED";
    }
}
