/*
 * Sends the current node populations under type "POPULATION_UPDATE". BuildPopulation puts each
 * tagged node's count into an array at its node index minus one.
 */
using Assets.Scripts.Network.Messages;
using System;
using UnityEngine;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class PopulationUpdateMessage : IGameMessage
    {
        public PopulationUpdateMessage(NodePopulation[] nodes)
        {
            this.nodes = nodes;
        }

        public static NodePopulation[] BuildPopulation()
        {
            // index is lcoation
            GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
            NodePopulation[] message = new NodePopulation[nodes.Length];
            foreach (GameObject node in nodes)
            {
                NodeCounter c = node.GetComponent<NodeCounter>();
                // The array length is the number of tagged nodes, so indexes must run from 1 to
                // that count; a repeated index overwrites its slot and leaves another one null.
                message[(c.index) - 1] = new NodePopulation(c.index, c.totalnum);
            }

            return message;
        }

        public string type = "POPULATION_UPDATE";
        public NodePopulation[] nodes;
    }
}
