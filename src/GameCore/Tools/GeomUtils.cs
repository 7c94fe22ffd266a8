/*
 * Converts between the game's 2D map points and Unity's top-down world space, and runs physics
 * line-of-sight tests between them. A 2D point (x, y) maps to world (x, height, -y), so map y runs
 * opposite to world z. Ground heights come from the nearest node of the active A* graph. The
 * raycast helpers return true when nothing on the named layers lies on the straight segment
 * between two positions, and false when it is blocked or an endpoint is empty.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.Common.Game;
using Pathfinding;

namespace GameCore.Tools
{
    public static class GeomUtils
    {
        public static Vector3 Convert2DToTopDown(this Point input, float y = 0.0f)
        {
            // An empty point yields the world origin instead of a converted position.
            if (input.empty) {
                return Vector3.zero;
            }

            // E.g. Point(3, 5) with y 0 becomes (3, 0, -5).
            return new Vector3(input.x, y, -input.y);
        }

        public static Point ConvertTopDownTo2D(this Vector3 input)
        {
            // Drops the world height; (3, 7, -5) becomes Point(3, 5).
            return new Point(input.x, -input.z);
        }

        public static Vector3 HeightRaycast(this Point position, Point heightOverride = default(Point))
        {
            // With no override the result is the nearest graph position to the point itself, so x
            // and z can shift onto the graph too.
            if (heightOverride == default(Point)) {
                var node = AstarPath.active.GetNearest(Convert2DToTopDown(position));

                return node.position;
            } else {
                // Otherwise only the height is taken from the graph near heightOverride, while x
                // and z stay those of position.
                var h = AstarPath.active.GetNearest(Convert2DToTopDown(heightOverride)).position;
                var result = Convert2DToTopDown(position);
                result.y = h.y;

                return result;
            }
        }

        public static bool MoveRaycast(Point from, Point to)
        {
            // Tests a segment 0.25 above the ground, so anything on these four layers that reaches
            // that height blocks movement.
            return BasicRaycast(from, to, 0.25f, "Walls", "Doors", "Obstacles", "Objects");
        }

        public static bool IsTargetVisible(IMapObject player, IMapObject target, float distanceLimit = -1.0f, params string[] layers)
        {
            // Players are tested head to head through their animation heads; a missing head on
            // either side counts as not visible.
            if (target is PlayerObject) {
                var head = AnimationController.GetHead(player);
                var targetHead = AnimationController.GetHead(target);

                return head != null && targetHead != null && VisibilityRaycast(head.transform.position, targetHead.transform.position, distanceLimit, layers);
            }
            return VisibilityRaycast(player.GetPosition(), target.GetPosition(), distanceLimit, layers);
        }

        public static bool VisibilityRaycast(Point from, Point to, float distanceLimit = -1.0f, params string[] layers)
        {
            var distance = from.Distance(to);

            // A distanceLimit of zero or below turns the range check off.
            if (distanceLimit > 0.0f && distance > distanceLimit) {
                return false;
            }

            // Map points are compared 1.5 above the ground.
            return BasicRaycast(from, to, 1.5f, layers);
        }

        public static bool VisibilityRaycast(Vector3 from, Vector3 to, float distanceLimit = -1.0f, params string[] layers)
        {
            var distance = (to - from).magnitude;

            if (distanceLimit > 0.0f && distance > distanceLimit) {
                return false;
            }

            return BasicRaycast(from, to, layers);
        }

        private static bool BasicRaycast(Point from, Point to, float height, params string[] layers)
        {
            if (from.empty || to.empty)
            {
                return false;
            }

            var p1 = Convert2DToTopDown(from) + Vector3.up * height;
            var p2 = Convert2DToTopDown(to) + Vector3.up * height;

            return BasicRaycast(p1, p2, layers);
        }

        private static bool BasicRaycast(Vector3 from, Vector3 to, params string[] layers)
        {
            var direction = to - from;

            // The ray is only as long as the segment, so colliders beyond the target are ignored;
            // with no layer names the mask is 0 and nothing can block.
            return !Physics.Raycast(new Ray(from, direction), direction.magnitude, LayerMask.GetMask(layers));
        }
    }
}
