/*
 * Reports a move away under type "DEPARTURE": node populations, the destination node, the action,
 * and how long the decision took this turn. The constructor reads that time from the scene's
 * EventManager, so that object must be present. BuildPopulation fills the array the same way as in
 * the arrival message.
 */
using Assets.Scripts.Network.Messages;
using System;
using UnityEngine;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class PlayerDepartureMessage : IGameMessage
    {
        public PlayerDepartureMessage(NodePopulation[] nodes, int destinationIndex, string action )
        {
            this.nodes = nodes;
            // Looked up on every construction; if no active object is named "EventManager", Find
            // returns null and this line throws.
            var gameEvent = GameObject.Find("EventManager").GetComponent<GameEvents>();
            this.timeToMakeDecision = gameEvent.timeOnThisTurn;
            this.destinationNode = destinationIndex;
            this.actionType = action;
            this.isSenderAi = false;
        }

        public static NodePopulation[] BuildPopulation()
        {
            GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
            NodePopulation[] message = new NodePopulation[nodes.Length];
            foreach (GameObject node in nodes)
            {
                NodeCounter c = node.GetComponent<NodeCounter>();
                // Uses the same 1-based placement: a node with index 3 goes to slot 2.
                message[(c.index) - 1] = new NodePopulation(c.index, c.totalnum);
            }

            return message;
        }

        /// <summary>
        /// Builds a normal departure, then flags it as coming from the AI.
        /// </summary>
        public static PlayerDepartureMessage sendAiDepartureMessage(NodePopulation[] nodes, int destinationIndex, string action) {
            var message = new PlayerDepartureMessage(nodes, destinationIndex, action);
            message.isSenderAi = true;
            return message;
        }

        public string type = "DEPARTURE";
        public NodePopulation[] nodes;
        public float timeToMakeDecision;
        public int destinationNode;
        public string actionType;
        public bool isSenderAi;



    }
}
