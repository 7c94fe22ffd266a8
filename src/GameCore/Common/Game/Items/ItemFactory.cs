/*
 * Builds an item whose class is named by data.name within this namespace, passing the data and its
 * parameters string.
 */
using GameCore.Tools;

namespace GameCore.Common.Game.Items
{
    public static class ItemFactory
    {
        public static BaseItem CreateItem(ItemData data)
        {
            return ReflectionUtil.Instantiate<BaseItem>("GameCore.Common.Game.Items." + data.name, data, data.parameters);
        }
    }
}
