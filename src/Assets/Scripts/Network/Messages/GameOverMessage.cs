/*
 * Fields of a "game_over" message: the winner's id and whether the attacker won.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class GameOverMessage : IGameMessage
    {
        public int winnerID;
        public bool attacker_won;
    }
}
