/*
 * Fields of a "start_game" message: both players' names, their ids and the attacker type.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class StartGameMessage : IGameMessage
    {
        public string playerOne;
        public string playerTwo;
        public int playerOneID;
        public int playerTwoID;
        public int attackerType;
    }
}
