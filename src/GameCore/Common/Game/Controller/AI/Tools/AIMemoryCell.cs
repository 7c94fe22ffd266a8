/*
 * One walkable sample point, with the time it was last seen and its penalty.
 */
using GameCore.Data;

namespace GameCore.Common.Game.Controller.AI.Tools
{
    class AIMemoryCell
    {
        public Point position;
        public float lastTimeChecked = -100f;
        public float penalty;
    }
}
