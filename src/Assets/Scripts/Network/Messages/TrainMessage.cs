/*
 * Outgoing train action tagged "TRAIN", with a player, a train number and an action type; the full
 * constructor sets all of them and clears the AI flag.
 */
using Assets.Scripts.Network.Messages;
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TrainMessage : IGameMessage
    {
       
        public string type;
        public string actionType;
        public int playerId;
        public int train;
        public bool isSenderAi;

        /// <summary>
        /// The empty constructor leaves type and actionType null.
        /// </summary>
        public TrainMessage() { }

        public TrainMessage(int playerId, string messageType,int trainNumber)
        {
            this.playerId = playerId;
            this.type = "TRAIN";
            this.actionType = messageType;
            this.train = trainNumber;
            this.isSenderAi = false;
        }
    }

}
