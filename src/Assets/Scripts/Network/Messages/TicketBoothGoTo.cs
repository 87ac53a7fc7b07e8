/*
 * Fields of a "ticket_booth_next_customer" message, which names a booth.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TicketBoothGoTo : IGameMessage
    {
       public string type;

       public int booth_number;
    }
}
