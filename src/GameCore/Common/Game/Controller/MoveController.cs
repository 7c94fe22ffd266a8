/*
 * Drives a character along paths by sending a Move action every physics tick. Input picks a
 * destination, optionally with an ability to use on arrival. A coroutine waits for any earlier
 * search and for the character to be unblocked, then asks the Seeker for a path, and
 * OnPathComplete stores the result. FixedUpdate fires the pending ability once it is in range,
 * stops near the final target, walks the waypoints in order, and sends the offset to the current
 * waypoint as the move vector. Subclasses extend Awake and FixedUpdate with their own input.
 */
using UnityEngine;
using System.Collections;
using GameCore.Data;
using GameCore.Tools;
using Pathfinding;

namespace GameCore.Common.Game.Controller
{
    using Abilities;
    using GameCore.Server.Game;
    using System.Linq;
    using UniRx;

    public class MoveController : MonoBehaviour
    {
        public Level level;
        public CharController character;

        /// <summary>
        /// Distance below which the final target counts as reached and movement stops.
        /// </summary>
        float _arriveDistance = 0.2f;

        Path _path;
        int _currentPathPoint;
        /// <summary>
        /// Waypoint currently steered toward; Point.Empty means there is none.
        /// </summary>
        protected Point _currentTarget;
        /// <summary>
        /// Where the character is finally heading; it is replaced by the path's actual end once a
        /// path arrives.
        /// </summary>
        Point _finalTarget;

        /// <summary>
        /// Ability and target to use once in range; point and path input clear it.
        /// </summary>
        protected Tuple<BaseAbility, IMapObject> nextAbility { get; private set; }

        bool isSearching;
        Seeker seeker;

        /// <summary>
        /// True while a path is held, a search is pending, or a waypoint is set.
        /// </summary>
        public bool followingPath
        {
            get
            {
                return _path != null || isSearching || !_currentTarget.empty;
            }
        }

        protected virtual void Awake()
        {
            level = Level.instance;
            character = gameObject.GetComponent<CharController>();

            seeker = gameObject.AddComponent<Seeker>();

            _currentTarget = Point.Empty;
            _finalTarget = Point.Empty;
        }

        public bool Input(BaseAbility ability, IMapObject target)
        {
            nextAbility = new Tuple<BaseAbility, IMapObject>(ability, target);
            return InputInternal(target.GetPosition());
        }

        public bool Input(Point point)
        {
            nextAbility = null;
            return InputInternal(point);
        }

        public bool Input(Path path)
        {
            nextAbility = null;
            FindPath(path);
            return true;
        }

        /// <summary>
        /// Returns true only when the character is stunned, in which case nothing else changes.
        /// Every other case returns false, including a move that was started. Characters without an
        /// avatar and escaped characters are ignored.
        /// </summary>
        bool InputInternal(Point point)
        {
            if (character.avatar == null)
            {
                return false;
            }

            if (character.state.state.value == PlayerState.Escaped)
            {
                return false;
            }

            if (character.stunned)
            {
                return true;
            }

            _finalTarget = point;

            // Already within 0.2 of the point: the target is recorded but no path search starts.
            if (character.playerObject.Distance(point) < _arriveDistance)
            {
                return false;
            }

            // Both ends are projected onto the ground with a height raycast before the search.
            var path = ABPath.Construct(GeomUtils.HeightRaycast(character.state.position.value), GeomUtils.HeightRaycast(point), null);
            FindPath(path);

            return false;
        }

        void FindPath(Path path)
        {
            if (character.state.state.value == PlayerState.Escaped)
            {
                return;
            }
            StartCoroutine(FindPathInternal(path));
        }

        /// <summary>
        /// Runs searches one at a time: it polls every 0.1 s until the previous search completes,
        /// then until the character is no longer blocked, and only then starts the new path.
        /// </summary>
        IEnumerator FindPathInternal(Path path)
        {
            while (isSearching)
            {
                yield return new WaitForSeconds(0.1f);
            }
            
            // Set before the blocked wait, so a request made in the meantime keeps waiting in the
            // first loop.
            isSearching = true;
            character.EnableWalkability();

            while(character.blocked)
            {
                yield return new WaitForSeconds(0.1f);
            }

            seeker.StartPath(path, OnPathComplete);
        }

        void OnPathComplete(Path p)
        {
            // Releases the previously claimed path before claiming the new one, so pooled paths in
            // the pathfinder stay balanced.
            if (_path != null)
            {
                _path.Release(this);
            }

            isSearching = false;
            _path = p;
            // FixedUpdate advances the index before reading it, so the start point at index 0 is
            // never used as a waypoint.
            _currentPathPoint = 0;

            _path.Claim(this);

            if(_path.vectorPath.Count > 0)
            {
                // The path may end short of the requested point, so the final target becomes its
                // last point in 2D.
                _finalTarget = GeomUtils.ConvertTopDownTo2D(_path.vectorPath.Last());
            }
        }

        public void ClearPath()
        {
            if (_path != null)
            {
                _path.Release(this);
                _path = null;
            }
        }

        public void Stop()
        {
            ClearPath();
            _finalTarget = Point.Empty;
            _currentTarget = Point.Empty;
        }

        protected virtual void FixedUpdate()
        {
            if (character == null || character.avatar == null)
            {
                return;
            }

            var pos = character.state.position.value;
            var vector = new Point(0, 0);

            if (nextAbility != null)
            {
                var ability = nextAbility.Item1;
                var target = nextAbility.Item2;
                // Once the ability is in range and usable, it fires only on a tick where the
                // character has not moved. Movement stops either way, and if the character moved,
                // nextAbility stays set for a later tick.
                if (ability.CheckRange(target, false) && ability.CheckAbility())
                {
                    if (!character.playerObject.moved.value)
                    {
                        character.Magnet(target.GetAnchor(character.playerObject));
                        ability.SetTarget(target);

                        ActionManager.Input(character.playerObject, ActionManager.PlayerAction.UseAbility, ability);

                        nextAbility = null;
                    }
                    Stop();
                }
            }

            if (!_finalTarget.empty && _finalTarget.Distance(pos) < _arriveDistance)
            {
                Stop();
            }

            // While recovery time remains, there is no waypoint steering and the move vector stays
            // zero.
            if (character.state.recovery.value <= 0f)
            {
                if (_path != null)
                {
                    var count = _path.vectorPath.Count;
                    // Skips waypoints already within 1 unit. With 4 points, index 0 and no target,
                    // the first pass takes point 1, and the loop never goes past the last point.
                    while ((_currentTarget.empty || pos.Distance(_currentTarget) < 1f) && count > (_currentPathPoint + 1))
                    {
                        _currentPathPoint++;
                        _currentTarget = GeomUtils.ConvertTopDownTo2D(_path.vectorPath[_currentPathPoint]);
                    }
                }

                if (!_currentTarget.empty)
                {
                    // The vector is not normalized; it is the full offset to the waypoint.
                    vector = _currentTarget - pos;
                }
            }

            ActionManager.Do(character.playerObject, ActionManager.PlayerAction.Move, vector);
        }
    }
}
