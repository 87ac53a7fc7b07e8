/*
 * Checks how AIBehavior ranks and picks nodes. Each test builds NodeCounter objects with a head
 * count, puts an AI viewpoint under one of them and lists the others as that node's neighbours. It
 * then calls the sorting, density and pick methods directly. Place overwrites the static
 * AIBehavior.Nodes and AILocIndex, so the assembly turns off parallel tests and the constructor
 * resets Engine first. getNextNode is expected to match the first System.Random draw for the same
 * seed given to Random.InitState.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AIBehaviorTests
{
    public AIBehaviorTests()
    {
        Engine.Reset();
        AIBehavior.hasDoneTest = true;
    }

    /// <summary>
    /// The object is named "Node" plus the index, which SortsTheNeighbourhoodByCrowd reads back
    /// through the name.
    /// </summary>
    static NodeCounter Node(int index, int people, float probability = 0.5f)
    {
        var counter = new GameObject("Node" + index).AddComponent<NodeCounter>();
        counter.index = index;
        counter.totalnum = people;
        counter.probability = probability;
        return counter;
    }

    /// <summary>The AI stands on the first node; the others are its neighbours.</summary>
    static void Place(NodeCounter here, params NodeCounter[] neighbours)
    {
        // AIBehavior.Nodes gets one entry, the viewpoint parented under here, so AILocIndex 0
        // names it.
        var viewpoint = new GameObject("Atk");
        viewpoint.transform.SetParent(here.transform);
        foreach (NodeCounter n in neighbours) here.adj.Add(n.gameObject);
        AIBehavior.Nodes = new[] { viewpoint };
        AIBehavior.AILocIndex = 0;
    }

    /// <summary>
    /// Gives the value getNextNode is expected to compare against the cumulative densities after
    /// Random.InitState(seed).
    /// </summary>
    static float FirstDraw(int seed) => (float)new System.Random(seed).NextDouble();

    [Fact]
    public void PicksByTheCumulativeDraw()
    {
        NodeCounter crowded = Node(1, 10), quiet = Node(2, 5);
        Place(crowded, quiet);
        // The attacker's densities are 1/3 for the crowded node and 2/3 for the quiet one.
        for (int seed = 0; seed < 12; seed++)
        {
            Random.InitState(seed);
            // The crowded node's share comes first, so a draw below 1/3 picks node 1. A draw of
            // 0.5 passes 1/3 and lands in the quiet node's 2/3.
            int expected = FirstDraw(seed) < 1f / 3f ? 1 : 2;
            Assert.Equal(expected, AIBehavior.getNextNode(true));
        }
    }

    [Fact]
    public void AllNodesEmptyShareEqually()
    {
        NodeCounter here = Node(1, 0);
        Place(here, Node(2, 0), Node(3, 0), Node(4, 0));
        // With every count zero each of the four nodes gets a quarter, in this order. A draw of
        // 0.6 gives (int)2.4 = 2, which is node 4.
        var sorted = new[] { 2, 3, 4, 1 };
        for (int seed = 0; seed < 12; seed++)
        {
            Random.InitState(seed);
            Assert.Equal(sorted[(int)(FirstDraw(seed) * 4)], AIBehavior.getNextNode(false));
        }
    }

    [Fact]
    public void DensitiesOfAttackerAndDefender()
    {
        NodeCounter a = Node(1, 10), b = Node(2, 5), c = Node(3, 1);
        var sorted = new List<GameObject> { a.gameObject, b.gameObject, c.gameObject };

        var phi = AIBehavior.phiIndex(sorted);
        Assert.Equal(0f, (float)phi[a.gameObject]);
        Assert.Equal(1f, (float)phi[b.gameObject], 4);
        Assert.Equal(3.4f, (float)phi[c.gameObject], 4);
        Assert.Equal(1, AIBehavior.findK(phi, sorted));

        // With k = 1 only the first two nodes get weight. Weights of 1/10 and 1/5 normalise to the
        // expected 1/3 and 2/3.
        float[] attack = AIBehavior.defAtt(sorted, 1);
        Assert.Equal(new[] { 1f / 3f, 2f / 3f, 0f }, attack, new FloatComparer());
        float[] defend = AIBehavior.defDef(sorted, 1);
        Assert.Equal(new[] { 1f, 0f, 0f }, defend, new FloatComparer());
    }

    [Fact]
    public void SortsTheNeighbourhoodByCrowd()
    {
        NodeCounter here = Node(1, 3);
        Place(here, Node(2, 1), Node(3, 7));
        // The AI's own node joins the sort, giving descending counts 7, 3, 1.
        Assert.Equal(new[] { "Node3", "Node1", "Node2" }, AIBehavior.sortNodes().ConvertAll(n => n.name));
    }

    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float x, float y) => System.Math.Abs(x - y) < 1e-4f;
        /// <summary>
        /// The constant hash puts every float in one bucket, so Equals alone decides and values
        /// within 1e-4 still match.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }
}
