/*
 * Holds a train number and a type string as public serialized fields.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
   [Serializable]
   public class TrainCommanMessage :IGameMessage
   {
       public int train;

       public string type;
   }
}
