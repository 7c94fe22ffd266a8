/*
 * Static helpers that load sprites from Resources by fixed path rules for characters, skills,
 * items and rewards. They also handle player avatars: a manifest of avatar names and a random
 * picker that avoids repeats. Item tags carry a rarity digit as their last character. That digit
 * selects the color and rarity text, and it is dropped from the icon path. Default avatars and
 * colors come from components on the /ResourceCollection object, found once and cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ResourceCollection
{
    public class MainResourcesCollection : MonoBehaviour
    {
        private static MainResourcesCollection instValue;

        private static string charactersPath = "Textures/Characters/";

        private static List<int> avatarsNums = new List<int>();

        private static bool isAvatarsArrayLoaded = false;

        public static MainResourcesCollection inst
        {
            get
            {
                if (instValue == null)
                {
                    // When /ResourceCollection is missing, Find returns null and this throws.
                    instValue = GameObject.Find("/ResourceCollection").GetComponent<MainResourcesCollection>();
                }

                return instValue;
            }
        }

        public static void GetCharacterAvatar(int id, UI2DSprite spr)
        {
            GetCharacterSprite(id, "avatar", spr);
        }

        public static void GetCharacterImageHd(int id, UI2DSprite spr)
        {
            GetCharacterSprite(id, "imageHD", spr);
        }

        public static void GetCharacterSprite(int id, string imageName, UI2DSprite spr)
        {
            // Id 5 with "avatar" gives "Textures/Characters/5/avatar". A missing resource loads as
            // null and leaves the sprite empty.
            var path = charactersPath + id.ToString() + "/" + imageName;

            spr.sprite2D = Resources.Load<Sprite>(path);
        }

        public List<Sprite> defaultSurvivalsAvatars = new List<Sprite>();
        public List<Sprite> defaultManiaksAvatars = new List<Sprite>();

        private const string mainDirrectory = "PlayersAvatars";
        private const string manifestName = "/_manifest";

        private static string[] avatarNames;

        /// <summary>
        /// Runs once per session because the flag is set first. The manifest is split on newlines
        /// and each entry has carriage returns trimmed, so files with CRLF endings give clean
        /// names.
        /// </summary>
        private static void AvatarsPrepareData()
        {
            if (isAvatarsArrayLoaded)
                return;

            isAvatarsArrayLoaded = true;

            var textAsset = Resources.Load<TextAsset>(mainDirrectory + manifestName);

            avatarNames = textAsset.text.Split('\n');

            for (var i = 0; i < avatarNames.Length; i++)
            {
                avatarNames[i] = avatarNames[i].Trim('\n').Trim('\r');
            }
        }

        public static void SetNullAvatarsList()
        {
            AvatarsPrepareData();

            avatarsNums.Clear();

            // Pool indexes run from 0 to Length - 3, so the last two manifest entries are never
            // picked. With 10 names, the pool is 0 through 7.
            for (var i = 0; i < avatarNames.Length - 2; i++)
            {
                avatarsNums.Add(i);
            }
        }

        public static int GetRandomAvatarNum()
        {
            AvatarsPrepareData();

            // The pool is refilled when it drops below Length - 50. With 100 names, the pool of 98
            // is refilled after 49 picks, once 49 remain.
            if (avatarsNums.Count < avatarNames.Length - 50)
            {
                SetNullAvatarsList();
            }

            var rndIndex = NGUITools.RandomRange(0, avatarsNums.Count - 1);

            var val = avatarsNums[rndIndex];

            // The picked index leaves the pool, so it does not come up again until the next
            // refill.
            avatarsNums.Remove(val);

            return val;
        }

        public static string GetAvatarName(int num)
        {
            return avatarNames[num];
        }

        public static Sprite GetAvatarImage(int num)
        {
            var name = GetAvatarName(num);

            return Resources.Load<Sprite>(mainDirrectory + "/" + name);
        }

        /// <summary>
        /// Clamped like ColorCollection: negative values give the first sprite, and values past the
        /// end give the last.
        /// </summary>
        public static Sprite GetDefaultAvatar(int num, bool isManiak)
        {
            if (isManiak)
            {
                if (num < 0)
                {
                    return inst.defaultManiaksAvatars[0];
                }
                else if (num >= inst.defaultManiaksAvatars.Count)
                {
                    return inst.defaultManiaksAvatars[inst.defaultManiaksAvatars.Count - 1];
                }
                else
                {
                    return inst.defaultManiaksAvatars[num];
                }
            }
            else
            {
                if (num < 0)
                {
                    return inst.defaultSurvivalsAvatars[0];
                }
                else if (num >= inst.defaultSurvivalsAvatars.Count)
                {
                    return inst.defaultSurvivalsAvatars[inst.defaultSurvivalsAvatars.Count - 1];
                }
                else
                {
                    return inst.defaultSurvivalsAvatars[num];
                }
            }
        }

        private static string skillPath = "Textures/Skills/";

        /// <summary>
        /// id is a skill slot on character charId. A negative slot, a slot past the end or an empty
        /// slot clears the sprite. Otherwise the slot's own skill id is used for the image.
        /// </summary>
        public static void GetSkill_Icon(int charId, int id, int level, UI2DSprite spr)
        {
            if (id < 0)
            {
                spr.sprite2D = null;
                return;
            }
            if (id >= GameCore.Data.CharactersStorage.Characters[charId].skills.Length)
            {
                spr.sprite2D = null;
                return;
            }
            if (GameCore.Data.CharactersStorage.Characters[charId].skills[id] == null)
            {
                spr.sprite2D = null;
                return;
            }

            GetSkill_Icon(GameCore.Data.CharactersStorage.Characters[charId].skills[id].id, level, spr);
        }

        public static void GetSkill_Icon(int id, int level, UI2DSprite spr)
        {
            // A level of 0 or below shows the level-1 image drawn with the gray shader; positive
            // levels use the colored shader.
            if (level <= 0)
            {
                level = 1;
                spr.shader = ShadersCollection.inst.shaderGray;
            }
            else
            {
                spr.shader = ShadersCollection.inst.shaderColored;
            }

            // Skill 12 at level 3 gives "Textures/Skills/12/3".
            var path = skillPath + id.ToString() + "/" + level.ToString();

            spr.sprite2D = Resources.Load<Sprite>(path);
        }

        private static string itemsPath = "Textures/Items/";

        public static Sprite GetItem_Icon(string tag, bool hq = false)
        {
            // The last character (the rarity digit) is dropped: "sword2" gives
            // "Textures/Items/sword", or "Textures/Items/sword_HQ" when hq is set.
            tag = itemsPath + tag.Substring(0, tag.Length - 1) + (!hq ? string.Empty : "_HQ");
            return Resources.Load<Sprite>(tag);
        }

        public static Color GetItem_Color(string tag)
        {
            tag = tag.Substring(tag.Length - 1);

            var tagInt = 0; // common

            // A non-digit last character leaves 0. ColorCollection clamps that (index -1) to the
            // first color.
            int.TryParse(tag, out tagInt);

            return ColorCollection.inst.GetItemLevelColor(tagInt);
        }

        public static string[] rarityText_m = new string[] { "обычный", "необычный", "редкий" };

        public static string GetItem_RarityText(string tag)
        {
            tag = tag.Substring(tag.Length - 1);

            var tagInt = 0; // common

            int.TryParse(tag, out tagInt);

            // Only digits 1 to 3 have text; a tag ending in 2 gives the second entry, and anything
            // else gives an empty string.
            if (tagInt < 1 || tagInt > rarityText_m.Length)
                return string.Empty;

            return rarityText_m[tagInt - 1];
        }

        public static Color GetItem_RarityTextColor(string tag)
        {
            tag = tag.Substring(tag.Length - 1);

            var tagInt = 0; // common

            int.TryParse(tag, out tagInt);

            return ColorCollection.inst.GetItemLevelRarityTextColor(tagInt);
        }

        private static string rewardsPath = "Textures/RewardIcons/";

        public static Sprite GetReward_Icon(int num)
        {
            // Reward 7 gives "Textures/RewardIcons/7".
            var path = rewardsPath + num.ToString();

            return Resources.Load<Sprite>(path);
        }
    }
}
