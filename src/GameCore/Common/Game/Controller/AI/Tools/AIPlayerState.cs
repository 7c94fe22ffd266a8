/*
 * Where and when AIMemory last saw a player; -100 means never seen.
 */
using GameCore.Data;

namespace GameCore.Common.Game.Controller.AI.Tools
{
    class AIPlayerState
    {
        public Point lastSeenPosition;
        public float lastSeenTime = -100f;
    }
}
