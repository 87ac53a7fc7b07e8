/*
 * Fields of a "turn_state" message: the turn number, a countdown and whose turn it is.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TurnStateMessage : IGameMessage
    {
        public int turn;
        public int countdown;
        public bool attackerTurn;
    }
}
