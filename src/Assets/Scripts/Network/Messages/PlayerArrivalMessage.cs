/*
 * Reports node populations to the server under type "ARRIVAL", with a flag for AI senders.
 * BuildPopulation takes a snapshot of every object tagged "Node" and puts it into an array ordered
 * by node index. The departure and population-update messages use the same NodePopulation pair
 * type.
 */
using Assets.Scripts.Network.Messages;
using System;
using UnityEngine;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class PlayerArrivalMessage : IGameMessage
    {
        public PlayerArrivalMessage(NodePopulation[] nodes)
        {
            this.nodes = nodes;
            this.isSenderAi = false;
        }

        /// <summary>
        /// Each node found by tag needs a NodeCounter, whose index and totalnum become one
        /// NodePopulation entry.
        /// </summary>
        public static NodePopulation[] BuildPopulation()
        {
            // index is lcoation
            GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
            NodePopulation[] message = new NodePopulation[nodes.Length];
            foreach (GameObject node in nodes)
            {
                NodeCounter c = node.GetComponent<NodeCounter>();
                // Node indexes are 1-based. With eleven tagged nodes indexed 1 to 11, index 1
                // lands in slot 0 and index 11 in slot 10. An index of 0, or one above the count
                // of tagged nodes, throws; a gap leaves a null slot.
                message[(c.index) - 1] = new NodePopulation(c.index,c.totalnum);
            }

            return message;
        }
        /// <summary>
        /// Same as the constructor, but it marks the message as sent by the AI.
        /// </summary>
        public static PlayerArrivalMessage sendAiArrivalMessage(NodePopulation[] nodes) {
            var message = new PlayerArrivalMessage(nodes);
            message.isSenderAi = true;
            return message;
        }

        public string type = "ARRIVAL";
        public NodePopulation[] nodes;
        public bool isSenderAi;
    }


    [Serializable]
    public class NodePopulation {
        public int node;
        public int count;

        public NodePopulation(int node, int count) {
            this.node = node;
            this.count = count;
        }
    }
}
