/*
 * Links each chest's scene object to its game data and marks its area blocked or walkable for A*
 * pathfinding. Start registers the object under its SpawnPoint so level setup can look it up and
 * assign a Chest through the chest setter. After that, FixedUpdate starts the opening tween once
 * the data reports the chest as opened.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using UnityEngine;
using GameCore.Data.MapObjects;
using GameCore.UI.Map;
using GameCore.UI.Prefab;
using GameCore.Tools.Physic;
using Pathfinding;
using Random = UnityEngine.Random;

public class ChestController : MonoBehaviour
{
    /// <summary>
    /// Static registry shared by all chests, filled in Start and read by level setup; a second
    /// chest on the same SpawnPoint makes Add throw.
    /// </summary>
    public static Dictionary<SpawnPoint, ChestController> chests = new Dictionary<SpawnPoint, ChestController>();

    public TweenRotation tween;
    private Chest _chest;

    private GraphUpdateObject _graphUpdate;

    private bool opened;
    public new Collider collider;
    
    public Chest chest
    {
        set
        {
            _chest = value;
            // Anchor world positions are copied into the chest data each time a Chest is assigned.
            _chest.anchors = gameObject.GetComponentsInChildren<AnchorPoint>().Select(val => val.position).ToList();
        }
    }

    void Start()
    {
        chests.Add(GetComponent<SpawnPoint>(), this);
    }

    void FixedUpdate()
    {
        // The local opened flag makes the tween start once, even though the data stays opened on
        // every later tick.
        if(opened || _chest == null || !_chest.opened) return;
        opened = true;
        tween.enabled = true;
    }

    public void EnableWalkability()
    {
        // DisableWalkability must have run first, because it is what creates _graphUpdate.
        _graphUpdate.setWalkability = true;
        AstarPath.active.UpdateGraphs(_graphUpdate);
    }

    public void DisableWalkability()
    {
        Bounds bounds = collider.bounds;
        // Grows the collider bounds by 0.3 units so the blocked pathfinding area is a little
        // larger than the chest.
        bounds.Expand(0.3f);
        _graphUpdate = new GraphUpdateObject(bounds);
        _graphUpdate.setWalkability = false;
		_graphUpdate.modifyWalkability = true;
        AstarPath.active.UpdateGraphs(_graphUpdate);
    }
}
