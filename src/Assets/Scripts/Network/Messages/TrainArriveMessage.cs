/*
 * Fields of a "trainPullInto" message, which names the arriving train.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
   [Serializable]
   public class TrainArriveMessage : IGameMessage
   {
       public string type;

       public int train;
   }
}
