/*
 * Walks a graph of IGraphNode breadth first from a root, reaching children through
 * GetChildGraphNode. One of the walks also reports each node's position within its level and its
 * depth.
 */
using System;
using System.Collections.Generic;

public class GraphWalk
{
    public GraphWalk()
    {
    }

    public static void Breadth(IGraphNode root, Action<IGraphNode, int, int> callback)
    {
        if (root == null)
            return;

        int indexLevel = 0; // Depth
        int indexWithin = 0; // Breadth

        Queue<IGraphNode> frontier = new Queue<IGraphNode>();
        frontier.Enqueue(root);
        // A null entry marks the end of a level, and null children are never queued, so a null in
        // the queue is always a marker. For root R with children A and B, the callbacks are
        // (R,0,0), (A,0,1) and (B,1,1).
        frontier.Enqueue(null); // Level Marker

        while (frontier.Count > 0)
        {
            IGraphNode node = frontier.Dequeue();
            if (node == null)
            {
                ++indexLevel; // We've completed the previous level
                indexWithin = 0;

                // A new marker is queued only while nodes of the next level remain; otherwise this
                // marker was the last entry and the walk ends.
                if (frontier.Count > 0) // Enqueue next level marker
                    frontier.Enqueue(null);
                else
                    break;
            }
            else
            {
                callback(node, indexWithin, indexLevel);
                ++indexWithin;

                // Load next children to scan
                if (node.GetChildLimit() > 0)
                {
                    int count = node.GetChildNumber();
                    for (int i = 0; i < count; i++)
                    {
                        IGraphNode child = node.GetChildGraphNode(i);
                        if (child == null)
                            continue;

                        frontier.Enqueue(child);
                    }
                }
            }
        }
    }

    public static void WalkBreadth(IGraphNode root, Action<IGraphNode> callback)
    {
        Queue<IGraphNode> frontier = new Queue<IGraphNode>();
        frontier.Enqueue(root);

        while (frontier.Count > 0)
        {
            IGraphNode node = frontier.Dequeue();
            // A null root ends the walk at this skip.
            if (node == null)
                continue;

            callback(node);

            if (node.GetChildLimit() > 0)
            {
                int count = node.GetChildNumber();
                for (int i = 0; i < count; i++)
                {
                    IGraphNode child = node.GetChildGraphNode(i);
                    if (child == null)
                        continue;

                    frontier.Enqueue(child);
                }
            }
        }
    }
}
