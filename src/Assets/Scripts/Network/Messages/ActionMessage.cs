/*
 * Carries a player's action on a node to the server under type "ACTION". The destination vector is
 * flattened into three floats, and a static factory sets the flag that marks AI-sent actions.
 */
using Assets.Scripts.Network.Messages;
using System;
using UnityEngine;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class ActionMessage : IGameMessage
    {
        /// <summary>
        /// Without a destination, all three coordinates are zero.
        /// </summary>
        public ActionMessage(int playerId, string actionType, int nodeIndex) : this(playerId,actionType,nodeIndex,Vector3.zero){
          
        }
        public ActionMessage(int playerId, string actionType, int nodeIndex, Vector3 destination)
        {
            this.playerId = playerId;
            this.actionType = actionType;
            this.nodeIndex = nodeIndex;
            this.isSenderAi = false;
            // The vector is kept as three plain serialized floats.
            destX = destination.x;
            destY = destination.y;
            destZ = destination.z;




        }

        public static ActionMessage sendAiActionMessage(int playerId, string actionType, int nodeIndex, Vector3 destination) {
            var message = new ActionMessage(playerId,actionType,nodeIndex,destination);
            message.isSenderAi = true;
            return message;
        }

        public string type = "ACTION";
        public int playerId;
        public string actionType;
        public int nodeIndex;
        public float destX;
        public float destY;
        public float destZ;
        public bool isSenderAi;
    }
}
