/*
 * Fields of a "trainInit" message, which names the train to set up.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
   [Serializable]
   public class TrainInitMessage :IGameMessage
   {
       public int train;

       public string type;
   }
}
