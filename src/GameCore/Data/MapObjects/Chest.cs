using GameCore.Common.Game.Items;

namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Loot chest holding an item, gold or a heart. It opens once unlockProgress reaches 1.
    /// </summary>
    public class Chest : MapObject
    {
        public bool opened;
        public Cell<float> unlockProgress = new Cell<float>();
        public BaseItem item;
        public int gold;
        public int heart;

        public Chest()
        {
            // Registered first, so later listeners of unlockProgress already see the chest opened.
            unlockProgress.ListenUpdates(val =>
            {
                if (val >= 1f)
                {
                    opened = true;
                }
            });
        }

        public override float GetState()
        {
            return opened ? 1f : unlockProgress.value;
        }
    }
}
