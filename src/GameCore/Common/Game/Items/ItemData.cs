/*
 * Serializable description of an item, read by ItemFactory and by the same-kind check made when an
 * item is applied.
 */
using System;

namespace GameCore.Common.Game.Items
{
    [Serializable]
    public class ItemData
    {
        public string id, name;
        public int typeId;
        public int level;
        public string title, description;

        public float resource;
        public string parameters;

        public bool CheckSameAutocastItem(int otherItemType)
        {
            // Weapons count as autocast consumables, so a weapon matches an autocast consumable,
            // and a weapon also matches a weapon.
            var thisItemType = this.typeId;
            if (thisItemType == (int)ItemType.Weapon)
            {
                thisItemType = (int)ItemType.ConsumableAutocast;
            }
            if (otherItemType == (int)ItemType.Weapon)
            {
                otherItemType = (int)ItemType.ConsumableAutocast;
            }
            return thisItemType == otherItemType;
        }
    }
}
