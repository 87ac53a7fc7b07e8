/*
 * Holds only the type field, which is read first from each incoming JSON to choose its class.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class GameReceiveMessage
    {
        public string type;
    }
}
