/*
 * Fields of a "spawn_train_agent" message: an agent tied to a train and a door, with goal, speed
 * and identity.
 */
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class CreateTrainAgentMessage : IGameMessage
    {
        public int cAgent;
        public int train;
        public int door;
        public int goal;
        public float speed;
        public long identity;
    }
}
