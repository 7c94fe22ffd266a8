using UnityEngine;

namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Breakable door. hp runs from 1 down to 0; a hit of damage 1 takes 1 / hits of it.
    /// </summary>
    public class Door : MapObject
    {
        public Cell<float> hp = new Cell<float>(1f);
        public bool opened;
        public float hits = 3f;
        public Stream<PlayerObject> hitStream = new Stream<PlayerObject>();

        /// <summary>
        /// The multiplier is the hitter's "door.hits" modifier. hp is lowered before hitStream is
        /// sent, so listeners see the new value.
        /// </summary>
        public void Hit(PlayerObject player, float damage, float multiplier)
        {
            hp.value = Mathf.Max(0f, hp.value - damage * multiplier / hits);
            hitStream.Send(player);
        }

        public override float GetState()
        {
            return 1f - hp.value;
        }
    }
}
