/*
 * Builds and keeps an AI player's knowledge of the map: a coarse list of walkable sample cells,
 * what it last learned about each map object, and where and when it last saw each player. Analyze
 * must run first, because it samples the path grid and fills the object and player tables that the
 * other methods index directly. The owner then calls Step every tick to advance the clock, and
 * calls Fill with the carrier's position. Fill does work at most once per half second, refreshing
 * the cells, objects and players in view. Penalties set by SetPenalty mark areas as unsafe and
 * fade back to zero over time.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Common.Game.Controller.AI.Tools
{
    public class AIMemory
    {
        /// <summary>
        /// Seconds over which a penalty of 1 fades to zero, since each Fill removes 0.5 / 10 =
        /// 0.05.
        /// </summary>
        private const float penaltyTime = 10f;

        private PlayerObject _carrier;
        private float radius;
        /// <summary>
        /// Clock summed from Step deltas, against which lastTimeChecked and lastSeenTime are
        /// measured.
        /// </summary>
        private float time;
        /// <summary>
        /// Countdown that throttles Fill: Fill runs only when this is at or below zero, and then
        /// resets it to 0.5.
        /// </summary>
        private float updateTime;
        private List<AIMemoryCell> memory = new List<AIMemoryCell>();
        private Dictionary<IMapObject, AIObjectState> objectsStates = new Dictionary<IMapObject, AIObjectState>();
        private Dictionary<PlayerObject, AIPlayerState> playersStates = new Dictionary<PlayerObject, AIPlayerState>();

        public AIMemory(PlayerObject carrier, float visionDistance)
        {
            _carrier = carrier;
            radius = visionDistance;
        }

        public void Analyze()
        {
            // Uses the first graph of the active pathfinder and assumes it is a grid graph.
            var grid = AstarPath.active.graphs[0] as GridGraph;

            // Samples the map every 5 world units, so a grid of 100 nodes of size 1 gives ceil(100
            // / 5) = 20 columns.
            var res = 5f;
            var width = (int)Math.Ceiling(grid.width * grid.nodeSize / res);
            var height = (int)Math.Ceiling(grid.depth * grid.nodeSize / res);
            // Bottom-left corner of the grid: its center minus half of its width and depth in
            // world units.
            var corner = GeomUtils.ConvertTopDownTo2D(grid.center) - (new Point(grid.width, grid.depth) * grid.nodeSize * 0.5f);
            
            memory.Clear();

            for (var i=0; i<width; ++i)
            {
                for (var ii=0; ii<height; ++ii)
                {
                    var value = new Point(i, ii) * res + corner;
                    // Samples whose nearest graph node is not walkable are dropped, so memory
                    // holds walkable positions only.
                    if (!grid.GetNearest(GeomUtils.HeightRaycast(value)).node.Walkable)
                    {
                        continue;
                    }

                    var cell = new AIMemoryCell();
                    cell.position = value;
                    memory.Add(cell);
                }
            }
            
            objectsStates.Clear();
            // Each object's cell is the sample nearest to it at analysis time, and it is not
            // refreshed if the object moves later.
            GameLogic.objects.ForEach(mapObject =>
            {
                var state = new AIObjectState();
                state.cell = GetNearestCell(mapObject.GetPosition());

                objectsStates.Add(mapObject, state);
            });

            playersStates.Clear();
            // New player states keep lastSeenTime at -100, so they read as long unseen.
            GameLogic.players.ForEach(playerObject =>
            {
                var state = new AIPlayerState();

                playersStates.Add(playerObject, state);
            });
        }

        public void Step(float delta)
        {
            time += delta;
            updateTime -= delta;
        }

        public void Fill(Point point)
        {
            if(updateTime > 0f)
            {
                return;
            }
            updateTime = 0.5f;

            var count = memory.Count;
            for (var i=0; i<count; ++i)
            {
                FillCell(memory[i], point);
            }

            count = GameLogic.objects.Count;
            for (var i = 0; i < count; ++i)
            {
                FillObject(GameLogic.objects[i], point);
            }
            
            count = GameLogic.players.Count;
            for (var i = 0; i < count; ++i)
            {
                FillPlayer(GameLogic.players[i], point);
            }
        }

        private void FillCell(AIMemoryCell cell, Point point)
        {
            // Moves the penalty toward zero by at most 0.05 per call without crossing zero;
            // updateTime is 0.5 here because Fill has just reset it.
            if(cell.penalty > 0f)
            {
                cell.penalty -= Math.Min(cell.penalty, updateTime / AIMemory.penaltyTime);
            }
            else if(cell.penalty < 0f)
            {
                cell.penalty += Math.Min(-cell.penalty, updateTime / AIMemory.penaltyTime);
            }

            var distance = point.Distance(cell.position);
            if (distance > radius)
            {
                return;
            }

            // Cells that are in range but blocked from view keep their old lastTimeChecked.
            if (!GeomUtils.VisibilityRaycast(point, cell.position, radius))
            {
                return;
            }

            cell.lastTimeChecked = time;
        }

        private void FillObject(MapObject mapObject, Point point)
        {
            var distance = point.Distance(mapObject.GetPosition());
            if (distance > radius)
            {
                return;
            }

            if (!GeomUtils.VisibilityRaycast(point, mapObject.GetPosition(), radius))
            {
                return;
            }

            UpdateMapObjectInfo(mapObject);
        }

        private void FillPlayer(PlayerObject playerObject, Point point)
        {
            // Players are tested with the carrier's own visibility check rather than a distance
            // check and a raycast.
            if (!_carrier.GetVisible(playerObject))
            {
                return;
            }
            
            UpdatePlayerInfo(playerObject);
        }
        
        public void UpdateInfo(IMapObject target)
        {
            // Both casts are checked independently, so a target matching both types updates both
            // tables.
            var playerObject = target as PlayerObject;
            if (playerObject != null)
            {
                UpdatePlayerInfo(playerObject);
            }

            var mapObject = target as MapObject;
            if (mapObject != null)
            {
                UpdateMapObjectInfo(mapObject);
            }
        }

        public void UpdateMapObjectInfo(MapObject mapObject)
        {
            // Indexes the table directly, so the object must have been in GameLogic.objects when
            // Analyze ran, or this throws KeyNotFoundException.
            objectsStates[mapObject].state = mapObject.GetState();
            objectsStates[mapObject].found = true;
        }

        public void UpdatePlayerInfo(PlayerObject player)
        {
            playersStates[player].lastSeenPosition = player.GetPosition();
            playersStates[player].lastSeenTime = time;
        }

        /// <summary>
        /// The penalty falls off linearly from its full value at point to zero at radius, and it
        /// never lowers an existing penalty: with penalty 1 and radius 10, a cell 4 away gets
        /// max(old, 0.6). The radius parameter hides the vision radius field.
        /// </summary>
        public void SetPenalty(Point point, float radius, float penalty)
        {
            memory.ForEach(cell =>
            {
                var distance = point.Distance(cell.position);
                if(distance > radius)
                {
                    return;
                }

                cell.penalty = Math.Max(cell.penalty, penalty * (1f - distance / radius));
            });
        }

        public Point GetRandomNode()
        {
            var cell = memory.Random();
            return cell.position;
        }

        /// <summary>
        /// Uses the remembered state of a known object and falls back to the object's live state. A
        /// null object counts as complete, and any state of 1 or more means done.
        /// </summary>
        public bool IsComplete(IMapObject mapObject)
        {
            if(mapObject == null)
            {
                return true;
            }

            var state = objectsStates.ContainsKey(mapObject) ? objectsStates[mapObject].state : mapObject.GetState();
            return state >= 1f;
        }

        public bool IsFound(IMapObject mapObject)
        {
            return mapObject != null && objectsStates.ContainsKey(mapObject) && objectsStates[mapObject].found;
        }

        /// <summary>
        /// An object is safe when the cell nearest to it at analysis time has no positive penalty.
        /// Unknown and null objects are never safe.
        /// </summary>
        public bool IsSafe(IMapObject mapObject)
        {
            if(mapObject == null || !objectsStates.ContainsKey(mapObject))
            {
                return false;
            }

            var state = objectsStates[mapObject];
            
            return state.cell.penalty <= 0f;
        }

        /// <summary>
        /// Returns Point.Empty for unknown players and, when actualTime is positive, for sightings
        /// older than actualTime. At time 30 with actualTime 5, a sighting at 24 is rejected.
        /// </summary>
        public Point GetLastSeenPosition(PlayerObject player, float actualTime = -1f)
        {
            if(player == null || !playersStates.ContainsKey(player))
            {
                return Point.Empty;
            }

            var state = playersStates[player];
            if(actualTime > 0f && (time - state.lastSeenTime) > actualTime)
            {
                return Point.Empty;
            }

            return state.lastSeenPosition;
        }

        /// <summary>
        /// Sorts every cell by distance and takes the first, so it returns null when memory is
        /// empty.
        /// </summary>
        private AIMemoryCell GetNearestCell(Point point)
        {
            return memory.OrderBy(cell => cell.position.Distance(point)).FirstOrDefault();
        }
    }
}
