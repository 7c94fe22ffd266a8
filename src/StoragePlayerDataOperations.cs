/*
 * Static helpers that read and change the saved profile in StoragePlayerData.inst: per-character
 * level, experience, rank, skills, skill and item slots, plus the shared inventory and gold. The
 * setters are private, so callers go through operations such as AddExpirience, RankUp or
 * SetItemToAnchor, which keep the slots consistent. Only LevelUp, VerifyPayment and AddGold call
 * CharactersStorage.Save directly; other changes stay in memory until something saves.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Linq;
using GameCore.UI.Shop;
using GameCore.UI.LevelUp;
using GameCore.Common.Loaders;
using GameCore.Data;
using GameCore.UI.GameMenu;
using Net;
using GameCore.UI.Common;

public class StoragePlayerDataOperations : MonoBehaviour
{
    /// <summary>
    /// Resets a character to level 1 and rank 1 with 0 rank points, sets all skill levels to 0 and
    /// empties every skill slot to -1. Experience and items are left untouched.
    /// </summary>
    public static void SetNull(int characterId)
    {
        SetCharLevel(characterId, 1);
        SetCharRank(characterId, 1);
        SetCharRankPoints(characterId, 0);

        for (int i = 0; i < StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels.Length; i++)
        {
            StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[i] = 0;
        }

        for (int i = 0; i < StoragePlayerData.maxSkillSlots; i++)
        {
            SetSkillAnchor(characterId, i, -1);
        }
    }
    public static void LevelUp(int characterId)
    {
        // The statistic is sent before the max-level check, so it goes out even when the level
        // stays the same.
        StatisticRequest.Send(StatRequestType.LevelUp, characterId);
        if (GetCharLevel(characterId) >= StoragePlayerData.maxlevel)
            return;

        SetCharLevel(characterId, GetCharLevel(characterId) + 1);

        CharactersStorage.Save();
    }

    /// <summary>
    /// Spends exp across as many levels as it covers; experience is kept per level and restarts at
    /// 0 after each level up. Example: level 3 with 40 exp, LevelExperience[4] = 100,
    /// LevelExperience[5] = 200, adding 150 uses 60 to reach level 4, then stores the remaining 90.
    /// </summary>
    public static void AddExpirience(int characterId, int exp)
    {
        while (exp > 0)
        {
            int curLevel = GetCharLevel(characterId);
            if (curLevel >= StoragePlayerData.maxlevel)
                break;

            // A level with no LevelExperience entry needs Int32.MaxValue, so the rest of exp is
            // simply added without a level up.
            int nextLevelExp = CharactersStorage.LevelExperience.ContainsKey(curLevel + 1) ? CharactersStorage.LevelExperience[curLevel + 1] : Int32.MaxValue;
            int difference = nextLevelExp - GetCharExp(characterId);
            if (difference <= exp)
            {
                exp -= difference;
                // LevelUp saves before SetCharExp zeroes the experience, and UILevelUp is
                // initialised once for each level gained.
                LevelUp(characterId);
                SetCharExp(characterId, 0);
                UILevelUp.instance.Init(characterId);
            }
            else
            {
                SetCharExp(characterId, GetCharExp(characterId) + exp);
                exp = 0;
            }
        }
    }
    /// <summary>
    /// Adds one rank point and carries into the next rank when points exceed maxrankpoints; for
    /// example, with maxrankpoints 3, rank 2 with 3 points becomes rank 3 with 1 point. Nothing
    /// changes once both rank and points are at their maximum.
    /// </summary>
    public static void RankUp(int characterId)
    {
        int curRank = GetCharRank(characterId);
        int curRankPoints = GetCharRankPoints(characterId);


        if (curRank >= StoragePlayerData.maxrank && curRankPoints >= StoragePlayerData.maxrankpoints)
            return;
        curRankPoints++;
        if (curRankPoints > StoragePlayerData.maxrankpoints)
        {
            curRankPoints -= StoragePlayerData.maxrankpoints;
            curRank++;
            SetCharRank(characterId, curRank);
        }

        SetCharRankPoints(characterId, curRankPoints);
    }
    /// <summary>
    /// Removes one rank point, dropping a rank and setting points to 2 when they fall below 0. At
    /// minimum rank and points it only sets StoragePlayerData.isMinimalRank, which any call past
    /// that check clears.
    /// </summary>
    public static void RankDown(int characterId)
    {
        int curRank = GetCharRank(characterId);
        int curRankPoints = GetCharRankPoints(characterId);


        if (curRank <= StoragePlayerData.minrank && curRankPoints <= StoragePlayerData.minrankpoints)
        {
            StoragePlayerData.isMinimalRank = true;
            return;
        }
        StoragePlayerData.isMinimalRank = false;

        curRankPoints--;
        if (curRankPoints < 0)
        {
            curRankPoints = 2;
            curRank--;
            SetCharRank(characterId, curRank);
        }

        SetCharRankPoints(characterId, curRankPoints);
    }

    /// <summary>
    /// Takes count gold and saves when the balance covers it. Otherwise it changes nothing, shows a
    /// dialog whose button opens the gold folder of UIShopNew, and returns false.
    /// </summary>
    public static bool VerifyPayment(int count)
    {
        if (StoragePlayerData.inst.gold >= count)
        {
            StoragePlayerData.inst.gold -= count;
            CharactersStorage.Save();
            return true;
        }
        else
        {
            UIDialogs_Standart.inst.InitDialog("Недостаточно золота", "Вы можете приобрести золото в магазине", "Приобрести", UIShopNew.instance.OpenGoldFolder, "Закрыть");
            return false;
        }
    }

    public static void AddGold(int count)
    {
        StoragePlayerData.inst.gold += count;
        CharactersStorage.Save();
    }

    /// <summary>
    /// Raises a skill by one level when points cover the new level and it is below maxSkillLvl.
    /// GetSkillPoint returns 999 and nothing is deducted, so the first check blocks only levels of
    /// 999 or more.
    /// </summary>
    public static void SkillUpgrade(int characterId, int skillPos)
    {
        int skillPoint = GetSkillPoint(characterId);
        int needToUpgradeOnLevel = GetSkillLevel(characterId, skillPos);
        if (skillPoint < needToUpgradeOnLevel + 1)
            return;

        if (needToUpgradeOnLevel >= StoragePlayerData.maxSkillLvl)
            return;

        SetSkillLevel(characterId, skillPos, needToUpgradeOnLevel + 1);
        Net.StatisticRequest.Send(StatRequestType.SkillUpgrade, characterId, skillPos);
    }

    /// <summary>
    /// Places a skill into a skill slot after emptying any other slot holding the same skill, so it
    /// is not left in two slots. A negative skillPos just empties the slot.
    /// </summary>
    public static void SetSkillToAnchor(int characterId, int anchorId, int skillPos)
    {
        if (skillPos < 0)
        {
            SetSkillAnchor(characterId, anchorId, -1);
        }
        else
        {
            for (int i = 0; i < StoragePlayerData.maxSkillSlots; i++)
            {
                if (i == anchorId)
                    continue;

                if (GetSkillAnchor(characterId, i) == skillPos)
                {
                    SetSkillAnchor(characterId, i, -1);
                }
            }

            SetSkillAnchor(characterId, anchorId, skillPos);
        }
    }


    /// <summary>
    /// Puts one unit into the first slot whose id is null or empty; without such a slot nothing
    /// happens.
    /// </summary>
    public static void AddInventoryItem(string itemId, float usefull)
    {
        int emptySlot = -1;
        for (int i = 0; i < StoragePlayerData.inventorySlotsCount; i++)
        {
            string tag = GetInventoryItem_Id(i);
            if (emptySlot < 0 && string.IsNullOrEmpty(tag))
            {
                emptySlot = i;
                break;
            }
        }

        if (emptySlot >= 0)
        {
            SetInventoryItem(emptySlot, itemId, 1, usefull);
        }
    }

    /// <summary>
    /// A negative id empties every shared inventory slot (count -1); a character id empties that
    /// character's item slots instead.
    /// </summary>
    public static void ClearAllInventory(int characterId = -1)
    {
        if (characterId < 0)
        {
            for (int i = 0; i < StoragePlayerData.inventorySlotsCount; i++)
            {
                SetInventoryItem(i, null, -1, 0);
            }
        }
        else
        {
            for (int i = 0; i < StoragePlayerData.maxItemSlots; i++)
            {
                SetItemAnchor(characterId, i, null, 0);
            }
        }
    }


    /// <summary>
    /// Swaps id, count and usefull progress between two inventory slots.
    /// </summary>
    public static void SwitchItem(int slot_1, int slot_2)
    {
        string itemTag = GetInventoryItem_Id(slot_1);
        int itemCount = GetInventoryItem_Count(slot_1);
        float itemUsefull = GetInventoryItem_Usefull(slot_1);

        string new2_Tag = GetInventoryItem_Id(slot_2);
        int new2_Count = GetInventoryItem_Count(slot_2);
        float new2_Usefull = GetInventoryItem_Usefull(slot_2);

        SetInventoryItem(slot_1, new2_Tag, new2_Count, new2_Usefull);
        SetInventoryItem(slot_2, itemTag, itemCount, itemUsefull);
    }

    /// <summary>
    /// Moves one unit from an inventory slot into a character's item slot. The inventory count
    /// drops by one and the slot is cleared at 0. The item previously in the character slot goes
    /// back to the inventory, then the new item is placed.
    /// </summary>
    public static void SetItemToAnchor(int characterId, int anchorId, int inventorySlotId)
    {
        string itemTag = GetInventoryItem_Id(inventorySlotId);
        int itemCount = GetInventoryItem_Count(inventorySlotId);
        float itemUsefull = GetInventoryItem_Usefull(inventorySlotId);

        if (string.IsNullOrEmpty(itemTag) || itemCount > 0)
        {
            itemCount--;

            if (itemCount <= 0)
                SetInventoryItem(inventorySlotId, null, -1, 0);
            else
                SetInventoryItem(inventorySlotId, itemTag, itemCount, itemUsefull);


            // The inventory slot is updated first so that, once it is emptied,
            // ReturnItemFromAnchor can find it free for the returning item.
            ReturnItemFromAnchor(characterId, anchorId);
            SetItemAnchor(characterId, anchorId, itemTag, itemUsefull);
        }
        else
        {
            ReturnItemFromAnchor(characterId, anchorId);
        }
    }

    public static void ReturnItemFromAnchor(int characterId, int anchorId)
    {
        ReturnItemFromAnchor(characterId, anchorId, -1);
    }
    /// <summary>
    /// Moves a character's slot item into the inventory. With a negative inventorySlot it needs a
    /// free slot, or else it does nothing. With a given slot, an item there with a positive count
    /// swaps into the character slot, and the inventory slot ends with count 1.
    /// </summary>
    public static void ReturnItemFromAnchor(int characterId, int anchorId, int inventorySlot)
    {
        string anchorItem = GetItemAnchor(characterId, anchorId);
        float anchorItemUsefull = GetItemAnchor_Usefull(characterId, anchorId);

        string slotItem = null;
        float slotItemUsefullProgress = 0;


        if (inventorySlot < 0)
        {
            // Checked here because AddInventoryItem does nothing without room, and the character
            // slot must stay filled unless the item has somewhere to go.
            bool haveEmptySlot = false;

            for (int i = 0; i < StoragePlayerData.inventorySlotsCount; i++)
            {
                if (string.IsNullOrEmpty(GetInventoryItem_Id(i)))
                {
                    haveEmptySlot = true;
                    break;
                }
            }

            if (!haveEmptySlot)
                return;

            AddInventoryItem(anchorItem, anchorItemUsefull);
        }
        else
        {
            if (GetInventoryItem_Count(inventorySlot) > 0)
            {
                slotItem = GetInventoryItem_Id(inventorySlot);
                slotItemUsefullProgress = GetInventoryItem_Usefull(inventorySlot);
            }
            SetInventoryItem(inventorySlot, anchorItem, 1, anchorItemUsefull);
        }

        // slotItem is still null on the negative-slot path, so the character slot ends up empty.
        SetItemAnchor(characterId, anchorId, slotItem, slotItemUsefullProgress);
    }

    /// <summary>
    /// Swaps item and usefull progress between two of a character's item slots; passing the same
    /// slot twice changes nothing.
    /// </summary>
    public static void SwitchItemsBetweenAnchors(int characterId, int anchorId_1, int anchorId_2)
    {
        if (anchorId_1 == anchorId_2)
            return;

        string itemTag_1 = GetItemAnchor(characterId, anchorId_1);
        float itemTag_1_Usefull = GetItemAnchor_Usefull(characterId, anchorId_1);

        SetItemAnchor(characterId, anchorId_1, GetItemAnchor(characterId, anchorId_2), GetItemAnchor_Usefull(characterId, anchorId_2));
        SetItemAnchor(characterId, anchorId_2, itemTag_1, itemTag_1_Usefull);
    }

    /// <summary>
    /// True only when both skills exist and the parent's id is listed in the child's dependences.
    /// </summary>
    public static bool CheckSkillParent(int charId, int skillTag, int skillParentTag)
    {
        if (CharactersStorage.Characters[charId].skills[skillTag] == null
            || CharactersStorage.Characters[charId].skills[skillParentTag] == null)
            return false;

        if (CharactersStorage.Characters[charId].skills[skillTag].dependences == null)
            return false;

        int parentId = CharactersStorage.Characters[charId].skills[skillParentTag].id;

        return CharactersStorage.Characters[charId].skills[skillTag].dependences.Contains(parentId);
    }

    /// <summary>
    /// Scans skills in order up to the first null entry and returns true for the first one below
    /// maxSkillLvl whose next level GetSkillPoint covers.
    /// </summary>
    public static bool CheckCanUpgradeAnySkill(int characterId)
    {
        int skillPoint = GetSkillPoint(characterId);

        for (int i = 0; i < CharactersStorage.Characters[characterId].skills.Length; i++)
        {
            if (CharactersStorage.Characters[characterId].skills[i] == null)
                break;

            int needToUpgradeOnLevel = GetSkillLevel(characterId, i);
            if (skillPoint < needToUpgradeOnLevel + 1)
                continue;

            if (needToUpgradeOnLevel >= StoragePlayerData.maxSkillLvl)
                continue;

            return true;
        }

        return false;
    }

    public static int GetCharLevel(int characterId)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].level;
    }
    static void SetCharLevel(int characterId, int count)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].level = count;
    }

    public static int GetCharRank(int characterId)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].rank;
    }
    static void SetCharRank(int characterId, int count)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].rank = count;
    }
    public static int GetCharRankPoints(int characterId)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].rankPoints;
    }
    static void SetCharRankPoints(int characterId, int count)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].rankPoints = count;
    }

    public static int GetTotalRank()
    {
        return StoragePlayerData.inst.dictionaryCharacters.Sum(val => val.Value.rank);
    }

    public static int GetCharExp(int characterId)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].exp;
    }
    static void SetCharExp(int characterId, int count)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].exp = count;
    }

    public static int GetSkillPoint(int characterId)
    {
        return 999;
    }

    public static int GetSkillLevel(int characterId, int skillTag)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[skillTag];
    }
    static void SetSkillLevel(int characterId, int skillTag, int count)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].skillLevels[skillTag] = count;
    }

    public static int GetSkillAnchor(int characterId, int skillPos)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].skillSlots[skillPos];
    }
    static void SetSkillAnchor(int characterId, int skillPos, int count)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].skillSlots[skillPos] = count;
    }








    public static string GetInventoryItem_Id(int slot)
    {
        return StoragePlayerData.inst.inventoryItem[slot];
    }

    public static int GetInventoryItem_Count(int slot)
    {
        return StoragePlayerData.inst.inventoryItemCount[slot];
    }

    public static float GetInventoryItem_Usefull(int slot)
    {
        return StoragePlayerData.inst.inventoryItemUsefullProgress[slot];
    }

    /// <summary>
    /// Writes the three parallel arrays for a slot together; callers here mark an empty slot as a
    /// null id with count -1 and progress 0.
    /// </summary>
    static void SetInventoryItem(int slot, string tag, int count, float usefull)
    {
        StoragePlayerData.inst.inventoryItem[slot] = tag;
        StoragePlayerData.inst.inventoryItemCount[slot] = count;
        StoragePlayerData.inst.inventoryItemUsefullProgress[slot] = usefull;
    }

    public static bool IsInventoryFull()
    {
        return StoragePlayerData.inst.inventoryItem.All(val => val != null);
    }

    public static string GetItemAnchor(int characterId, int itemPos)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].itemSlots[itemPos];
    }

    public static float GetItemAnchor_Usefull(int characterId, int itemPos)
    {
        return StoragePlayerData.inst.dictionaryCharacters[characterId].itemSlotsUsefull[itemPos];
    }
    /// <summary>
    /// Sets a character slot's item id and usefull progress together so the two parallel arrays
    /// stay in step.
    /// </summary>
    static void SetItemAnchor(int characterId, int itemPos, string itemTag, float usefull)
    {
        StoragePlayerData.inst.dictionaryCharacters[characterId].itemSlots[itemPos] = itemTag;
        StoragePlayerData.inst.dictionaryCharacters[characterId].itemSlotsUsefull[itemPos] = usefull;
    }
}
