// Stand-in for the A* Pathfinding Project: a grid graph of nodes in the x/z plane whose
// walkability and penalty the graph updates change.
using System;
using UnityEngine;

namespace Pathfinding
{
    public class NavGraph
    {
    }

    public class GraphNode
    {
        public bool Walkable = true;
        public int Penalty;
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 position;
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool setWalkability;
        public bool modifyWalkability;
        public int addPenalty;

        public GraphUpdateObject(Bounds bounds)
        {
            this.bounds = bounds;
        }
    }

    public class GridGraph : NavGraph
    {
        public int width = 100;
        public int depth = 100;
        public float nodeSize = 1;
        public Vector3 center;

        GraphNode[] nodes;

        GraphNode[] Nodes
        {
            get
            {
                if (nodes == null || nodes.Length != width * depth)
                {
                    nodes = new GraphNode[width * depth];
                    for (int i = 0; i < nodes.Length; i++) nodes[i] = new GraphNode();
                }
                return nodes;
            }
        }

        int IndexX(float x)
        {
            return Math.Clamp((int)Math.Floor((x - center.x) / nodeSize + width * 0.5f), 0, width - 1);
        }

        int IndexZ(float z)
        {
            return Math.Clamp((int)Math.Floor((z - center.z) / nodeSize + depth * 0.5f), 0, depth - 1);
        }

        float NodeX(int x)
        {
            return center.x + (x + 0.5f - width * 0.5f) * nodeSize;
        }

        float NodeZ(int z)
        {
            return center.z + (z + 0.5f - depth * 0.5f) * nodeSize;
        }

        // The node under the point (the edge node for a point off the grid); the position is the
        // point itself.
        public NNInfo GetNearest(Vector3 position)
        {
            return new NNInfo { node = Nodes[IndexZ(position.z) * width + IndexX(position.x)], position = position };
        }

        // Moves a point that lies off the grid onto its edge.
        internal Vector3 Clamp(Vector3 position)
        {
            var half = new Vector3(width * nodeSize * 0.5f, 0, depth * nodeSize * 0.5f);
            return new Vector3(Math.Clamp(position.x, center.x - half.x, center.x + half.x), position.y,
                Math.Clamp(position.z, center.z - half.z, center.z + half.z));
        }

        // Every node whose centre lies inside the bounds (seen from above) takes the update.
        internal void UpdateArea(GraphUpdateObject update)
        {
            var bounds = update.bounds;
            for (int z = 0; z < depth; z++)
            {
                if (Math.Abs(NodeZ(z) - bounds.center.z) > bounds.size.z * 0.5f) continue;
                for (int x = 0; x < width; x++)
                {
                    if (Math.Abs(NodeX(x) - bounds.center.x) > bounds.size.x * 0.5f) continue;
                    var node = Nodes[z * width + x];
                    if (update.modifyWalkability) node.Walkable = update.setWalkability;
                    node.Penalty += update.addPenalty;
                }
            }
        }
    }
}
