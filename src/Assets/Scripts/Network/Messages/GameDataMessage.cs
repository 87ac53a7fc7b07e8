/*
 * Fields of a "game_data" message: both players' names, ids and node locations, whether this
 * player attacks, the attacker type and an AI name.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class GameDataMessage : IGameMessage
    {
        public int playerLocation;
        public int playerId;
        public string playerName;
        public string enemyName;
        public int enemyLocation;
        public int enemyId;
        public bool attacker;
        public int attackerType;
        public string aiName;
    }
}
