/*
 * Maps sound roles to the resource base names that AudioManager looks up in its manifests, through
 * Play for effects and PlayBackground for music. The fields are static and not readonly, so
 * reassigning one changes it for every caller.
 */
using System;
using UnityEngine;

namespace GameCore.Common.AudioSystem
{
    public class AudioList : MonoBehaviour
    {
        /// <summary>
        /// AudioManager starts with BackgroundMain in Awake and also keeps it as the pending track
        /// until its manifests have loaded.
        /// </summary>
        public static String BackgroundMain = "Ambience_Hell_02";
        public static String BackgroundBattle = "Ambience_MonstersBelly_00";
        /// <summary>
        /// Played by BackButtonAction on every accepted back press.
        /// </summary>
        public static String MenuClick = "menu_click";
		public static String MenuEvent = "menu_event";
        public static String MenuClickError = "departure_notification";
        public static String WindowOpenWind = "open_window";
        public static String DoorOpen = "action-doorhandle02";
        public static String Attack = "ManiakWeapon";
        public static String AttackBit = "pvp_attack";
        public static String AttackKnife = "Stab_Knife_01";
        public static String SmallExplosion = "small_explosion";
        public static String Thunder = "thunder";
        public static String Scream = "Scream_Male_03";
        public static String ScreamWoman = "enemy_colosseum_death_woman_2";
        public static String ScreamPainMen = "enemy_colosseum_death2";
        public static String ScreamPainWomen = "enemy_colosseum_death_woman_1";
        public static String PlayerRevive = "action-squelch02";
        public static String PlayerRepair = "Bonecrack_03";
        public static String HeartBit = "heartbeat";
        public static String EvilLaugh = "Laugh_Evil_02";
        public static String OpenChest = "arena_item_drop";
        public static String Win = "Jingle_Win_00";
        public static String Lose = "Laugh_Evil_00";
        public static String GoodEvent = "Jingle_Achievement_00";
        public static String BadEvent = "Jingle_Lose_00";
        public static String ExitsOpened = "main_cooldown";
        public static String NewLevel = "new_level";
        public static String RewardWin = "reward_win";
        public static String RewardLose = "reward_lose2";
        public static String ItemDrop = "water-drop03";
        public static String SkillUpgrade = "skill_click";
    }
}
