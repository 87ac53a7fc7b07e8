/*
 * Fields of a "ticket_booth_send" message: a booth and the customer's platform and train door.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TicketBoothSend : IGameMessage
    {
       public string type;

       public int booth_number;

       public int customer_platform_destination;

       public int customer_train_door;
    }
}
