/*
 * What AIMemory remembers about one map object: its nearest cell, its last state, and whether it
 * was seen.
 */
namespace GameCore.Common.Game.Controller.AI.Tools
{
    class AIObjectState
    {
        public AIMemoryCell cell;
        public float state;
        public bool found;
    }
}
