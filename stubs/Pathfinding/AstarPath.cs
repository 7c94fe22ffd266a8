// Stand-in for the A* Pathfinding Project: the scene's AstarPath component. It holds the graphs
// (graphs[0] is a grid over the map) and answers the queued path requests on a later frame.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public NavGraph[] graphs;

    // Requests made since the last Update wait one more Update, so no answer comes on the
    // frame that asked for it.
    List<Path> queued = new List<Path>();
    List<Path> ready = new List<Path>();

    void Awake()
    {
        active = this;
        if (graphs == null || graphs.Length == 0)
        {
            graphs = new NavGraph[] { new GridGraph() };
        }
    }

    void OnDestroy()
    {
        if (active == this) active = null;
    }

    void Update()
    {
        var now = ready;
        ready = queued;
        queued = new List<Path>();
        foreach (var path in now)
        {
            path.Calculate();
            path.ReturnPath();
        }
    }

    public static void StartPath(Path path, bool pushToFront = false)
    {
        if (active == null)
        {
            Debug.LogError("No AstarPath object in the scene");
            return;
        }
        if (pushToFront) active.queued.Insert(0, path);
        else active.queued.Add(path);
    }

    public void UpdateGraphs(GraphUpdateObject update)
    {
        foreach (var graph in graphs)
        {
            var grid = graph as GridGraph;
            if (grid != null) grid.UpdateArea(update);
        }
    }

    public NNInfo GetNearest(Vector3 position)
    {
        return ((GridGraph)graphs[0]).GetNearest(position);
    }
}
