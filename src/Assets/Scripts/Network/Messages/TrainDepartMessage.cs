/*
 * Fields of a "trainPullOutOf" message, which names the departing train.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class TrainDepartMessage : IGameMessage
    {
       public string type;

       public int train;
    }
}
