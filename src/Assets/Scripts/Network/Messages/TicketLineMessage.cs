/*
 * Outgoing ticket-line action tagged "TICKET_LINE". It carries a player, a booth, a number, a
 * status flag and an AI flag.
 */
using Assets.Scripts.Network.Messages;
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TicketLineMessage : IGameMessage
    {

        public string type;
        public string actionType;
        public int playerId;
        public int crowdGuyId;
        public int number;
        public int boothNumber;
        public bool status;
        public bool isSenderAi;

        /// <summary>
        /// The empty constructor leaves type and actionType null and every number zero. Only the
        /// full constructor sets the type; crowdGuyId is set by neither constructor.
        /// </summary>
        public TicketLineMessage() { }

        public TicketLineMessage(int playerId, string messageType, int mnumber, int mboothNumber, bool mstatus)
        {
            this.playerId = playerId;
            this.type = "TICKET_LINE";
            this.actionType = messageType;
            this.number = mnumber;
            this.boothNumber = mboothNumber;
            this.status = mstatus;
            this.isSenderAi = false;
        }
    }

}
