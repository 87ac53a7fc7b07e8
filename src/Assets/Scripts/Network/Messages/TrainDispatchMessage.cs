/*
 * Fields of a "train" message; only the train number is kept.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TrainDispatchMessage : IGameMessage
    {
       public int train;



    }
}
