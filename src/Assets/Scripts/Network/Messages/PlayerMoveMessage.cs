/*
 * Fields of a "player_move" message: an id and a destination split into three floats.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class PlayerMoveMessage : IGameMessage
    {
        public int id;
        public float destX;
        public float destY;
        public float destZ;
    }
}
