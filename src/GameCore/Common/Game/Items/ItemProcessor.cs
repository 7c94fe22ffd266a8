/*
 * Puts items into a player's slots, looks them up by type, removes them, and keeps items of the
 * same kind from running at the same time.
 */
using GameCore.Data;
using GameCore.Server.Game;
using System.Collections.Generic;
using System.Linq;

namespace GameCore.Common.Game.Items
{
    public static class ItemProcessor
    {
        public static void AddItem(PlayerObject carrier, BaseItem item)
        {
            item.carrier = carrier;
            item.Prepare();
            // Prepare has already run by now; First throws InvalidOperationException when no slot
            // is empty.
            var slot = carrier.slots.First(_slot => _slot.value == null);
            slot.value = item;
        }

        public static bool HasItem<T>(PlayerObject carrier) where T : BaseItem
        {
            return carrier.slots.FirstOrDefault(slot => slot.value is T) != null;
        }

        public static void RemoveItem(PlayerObject carrier, BaseItem item)
        {
            // Listeners are disposed even when the item sits in no slot.
            item.Remove();
            var slot = carrier.slots.FirstOrDefault((slot2 => slot2.value == item));
            if (slot == null)
            {
                return;
            }
            slot.value = null;
        }

        public static void StopUsingOtherSameItems(PlayerObject carrier, BaseItem itemElement)
        {
            if (carrier != null)
            {
                // Only other active items of the same kind, as ItemData.CheckSameAutocastItem
                // defines it, are cancelled.
                foreach (var slot in carrier.slots)
                {
                    if (slot.value == null)
                    {
                        continue; //пустой слот
                    }

                    if (slot.value == itemElement)
                    {
                        continue; //тот же который передали - пропускаем
                    }

                    //этот слот совпадает с запущенным - отменяем его использование
                    if (itemElement.item.CheckSameAutocastItem(slot.value.item.typeId) && slot.value.active.value)
                    {
                        slot.value.Cancel();
                    }
                }
            }
        }
    }
}
