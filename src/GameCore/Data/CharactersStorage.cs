/*
 * Loads game definitions for characters, skills, abilities, items, experience levels and AI tuning
 * from JSON resources into static lookup tables. It also keeps one saved player profile that is
 * written to and read from a binary file. LocalValue is the entry point: it runs Init once so that
 * every table is filled, then loads or creates the profile and syncs its per-character entries
 * with the configured character ids. Heart energy and timer stamps live in PlayerPrefs instead of
 * the binary file. Writing heart energy refreshes its labels and saves the whole profile through
 * CharactersStorage.Save.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using System;
using UnityEngine;


namespace GameCore.Data
{
    using Common.Game;
    using Common.Game.Skills;
    using Common.Game.Abilities;
    using Common.Game.Items;
    using Common.Game.Controller.AI;
    using Tools;
    using Common;


    /// <summary>
    /// Only instance fields go through BinaryFormatter, so the saved file carries just
    /// storagePlayerDataValue; the static config tables are rebuilt from JSON on each run.
    /// </summary>
    [Serializable]
    public class CharactersStorage
    {
        /// <summary>
        /// Cached loaded profile; null means the next LocalValue read reloads it from disk.
        /// </summary>
        public static CharactersStorage Local = null;

        public static Dictionary<int, int> LevelExperience;
        public static Dictionary<int, SkillData> Skills;
        public static Dictionary<int, CharacterData> Characters;
        public static Dictionary<string, AbilityData> Abilities;
        public static Dictionary<string, ItemData> Items;

        public static List<int> charactersSurvivals = null;
        public static List<int> charactersManiaks = null;

        /// <summary>
        /// AI tables are filled once by Init; the Add calls in the parsers throw on duplicate
        /// names.
        /// </summary>
        private static Dictionary<string, AIAction> aiActions = new Dictionary<string, AIAction>();
        /// <summary>
        /// Keys are the role's enum name followed by the level, e.g. "Maniac4".
        /// </summary>
        private static Dictionary<string, AILevel> aiLevels = new Dictionary<string, AILevel>();


        public StoragePlayerData storagePlayerDataValue = null;
        /// <summary>
        /// Init runs before Load because PrepareCharactersInDictionary reads Characters, which Init
        /// fills.
        /// </summary>
        public static CharactersStorage LocalValue
        {
            get
            {
                Init();

                if (Local == null)
                {
                    Load();

                    if (Local.storagePlayerDataValue == null)
                        Local.storagePlayerDataValue = new StoragePlayerData();

                    Local.storagePlayerDataValue.PrepareCharactersInDictionary();
                }

                return Local;
            }
        }


        /// <summary>
        /// True when the id contains "FirstAid" or "ToolBox" anywhere, e.g. "FirstAid_2".
        /// </summary>
        public static bool CheckItemUsefullProgress(string itemId)
        {
            return (itemId.IndexOf("FirstAid") >= 0 || itemId.IndexOf("ToolBox") >= 0);
        }

        public static int survivalsCountForPlayer
        {
            // Gives 2 when ActionManager reports a release build and 4 otherwise.
            get { return ActionManager.Instance.isReleaseVersion ? 2 : 4; }
        }


        /// <summary>
        /// Picks an id from the role list that ParseCharacters filled, so Init must have run; the
        /// index comes from NGUITools.RandomRange over 0..Count-1.
        /// </summary>
        public static int GetRandomCharacter(bool isSurvival)
        {
            if (isSurvival)
                return (charactersSurvivals[NGUITools.RandomRange(0, charactersSurvivals.Count - 1)]);
            else
                return (charactersManiaks[NGUITools.RandomRange(0, charactersManiaks.Count - 1)]);
        }

        /// <summary>
        /// skillPos indexes the fixed ten-slot array, where slots not filled from config stay null
        /// and give null here. Example: character skills "4, 7_4" give GetSkill(id, 1) = Skills[7].
        /// </summary>
        public static SkillData GetSkill(int charId, int skillPos)
        {
            if (Characters[charId].skills[skillPos] == null) 
                return null;
            
            return (Skills[Characters[charId].skills[skillPos].id]);
        }

        /// <summary>
        /// Returns null for unknown names instead of throwing.
        /// </summary>
        public static AbilityData GetAbility(string name)
        {
            if (!Abilities.ContainsKey(name))
                return (null);

            return (Abilities[name]);
        }



        public static ItemData GetRandomItem()
        {
            return Items.Random().Value;
        }

        /// <summary>
        /// Scans every item and returns the first whose typeId and level both match, following the
        /// dictionary's enumeration order; null when none match.
        /// </summary>
        public static ItemData GetItemByTypeLevel(int type, int level)
        {
            foreach (var item in Items.Values)
            {
                if ((item.typeId == type) && (item.level == level))
                    return item;
            }

            return null;
        }



        /// <summary>
        /// Unknown names throw KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public static AIAction GetAIAction(string name)
        {
            return aiActions[name];
        }

        public static AILevel GetAILevel(Role role, int level)
        {
            // Example: Role.Survivor with level 2 gives key "Survivor2", which ParseAILevel
            // registered only for levels 1 to 3.
            string key = role.ToString("G") + level;
            return aiLevels[key];
        }


        public static bool isInited = false;
        /// <summary>
        /// The flag is set before any parsing, so every later call returns at once. The two role
        /// lists are created before ParseCharacters because it appends ids to them.
        /// </summary>
        public static void Init()
        {
            if (isInited)
                return;


            isInited = true;
            charactersSurvivals = new List<int>();
            charactersManiaks = new List<int>();

            var jsonConfig = SaveLoad.LoadJSON("Config/config");

            ParseExperienceLevels(jsonConfig["Exp"]);
            ParseCharacters(jsonConfig["Characters"]);
            ParseSkills(jsonConfig["Skills"]);
            ParseAbilities(jsonConfig["Abilities"]);
            ParseItems(jsonConfig["Items"]);

            #region hard_ai
            var jsonAIConfig = SaveLoad.LoadJSON("Config/ai");

            ParseAIConfig(jsonAIConfig);
            #endregion
        }



        #region hard_ai
        public class CharacterData
        {
            public int id;
            public Role role;
            public string name;
            public string prefabTag;
            /// <summary>
            /// Holds up to ten parsed skill entries; unused slots stay null.
            /// </summary>
            public CharacterSkillData[] skills = new CharacterSkillData[10];
            public float speed;
            public float radius;
            public float visionDistance;
        }

        /// <summary>
        /// Parses one skill token as "id_dep_dep...", e.g. "12_3_4" gives id 12 with dependences 3
        /// and 4, while "12" gives no dependences. A non-numeric part makes int.Parse throw.
        /// </summary>
        public class CharacterSkillData
        {
            private string data;

            public int id;
            public List<int> dependences;

            public CharacterSkillData(string value)
            {
                data = value;
                dependences = new List<int>();
                var arr = data.Split('_');
                id = int.Parse(arr[0]);
                if (arr.Length > 1)
                {
                    for (int i = 1; i < arr.Length; i++)
                        dependences.Add(int.Parse(arr[i]));
                }
            }
        }

        public class AIAction
        {
            public string Action;
            public string Class;
            public string Target;
            public string State;
        }

        public class AILevel
        {
            public string name;

            public Role role;
            public int level;

            /// <summary>
            /// Keyed by action name; ParseAILevel fills this.
            /// </summary>
            public Dictionary<string, AIActionPriority> actions = new Dictionary<string, AIActionPriority>();
        }

        public class AIActionPriority
        {
            public string Action;
            public int Modificator;
            public int Breakability;

            /// <summary>
            /// Maps an AIRole name to the integer stored under that name in the action's JSON node.
            /// </summary>
            public Dictionary<string, int> roles = new Dictionary<string, int>();

            public void AddRole(string role, JSONNode node)
            {
                roles.Add(role, node[role].AsInt);
            }
        }
        #endregion



        /// <summary>
        /// Builds the action catalogue first, then levels Survivor1 to Survivor3 and Maniac1 to
        /// Maniac9; each of those keys is read from the AI JSON.
        /// </summary>
        private static void ParseAIConfig(JSONNode node)
        {
            ParseAIActions(node);

            for (int i = 1; i <= 3; i++)
                ParseAILevel(node, Role.Survivor, i);

            for (int i = 1; i <= 9; i++)
                ParseAILevel(node, Role.Maniac, i);
        }

        private static void ParseAIActions(JSONNode node)
        {
            // Each child of "Actions" becomes one AIAction keyed by its Action string.
            node["Actions"].Children.ToList().ForEach(act =>
            {
                AIAction aiAction = new AIAction();
                aiAction.Action = act["Action"];
                aiAction.Class = act["Class"];
                aiAction.Target = act["Target"];
                aiAction.State = act["State"];

                aiActions.Add(aiAction.Action, aiAction);
            });
        }

        /// <summary>
        /// The level is registered before its actions are read, and each action then records every
        /// AIRole whose name lookup on the action node is not null.
        /// </summary>
        private static void ParseAILevel(JSONNode node, Role role, int level)
        {
            string key = role.ToString("G") + level;

            AILevel challenge = new AILevel();
            challenge.name = key;
            challenge.role = role;
            challenge.level = level;

            // A second call for the same role and level would throw here, since Add rejects
            // duplicate keys.
            aiLevels.Add(key, challenge);

            node[key].Children.ToList().ForEach(action =>
            {
                AIActionPriority act = new AIActionPriority();
                act.Action = action["Action"];
                act.Modificator = action["Modificator"].AsInt;
                act.Breakability = action["Breakability"].AsInt;

                // Action names must be unique within one level, or Add throws.
                challenge.actions.Add(act.Action, act);

                EnumUtil.GetValues<AIRole>().ToList().ForEach(aiRole =>
                {
                    string roleKey = aiRole.ToString("G");
                    if (action[roleKey] != null)
                    {
                        act.AddRole(roleKey, action);
                    }
                });
            });
        }



        /// <summary>
        /// Each child supplies a level and the experience it requires; nextLevelExp looks up the
        /// next level here.
        /// </summary>
        private static void ParseExperienceLevels(JSONNode node)
        {
            LevelExperience = new Dictionary<int, int>();
            node.Children.ToList().ForEach(exp =>
            {
                LevelExperience.Add(exp["level"].AsInt, exp["experience"].AsInt);
            });
        }



        private static void ParseCharacters(JSONNode node)
        {
            Characters = new Dictionary<int, CharacterData>();
            node.Children.ToList().ForEach(character =>
            {
                CharacterData charData = new CharacterData();
                charData.id = character["id"].AsInt;

                // Any role string containing "Surv" becomes Survivor; every other value becomes
                // Maniac.
                charData.role = (character["role"].Value.IndexOf("Surv") < 0) ? Role.Maniac : Role.Survivor;
                if (charData.role == Role.Survivor)
                    charactersSurvivals.Add(charData.id);
                else
                    charactersManiaks.Add(charData.id);

                charData.name = character["name"].Value;
                charData.prefabTag = character["prefab"].Value;

                // Spaces are stripped and the string is split on commas. Example: "1, 5_1" gives
                // tokens "1" and "5_1". More than ten tokens would overflow the skills array and
                // throw IndexOutOfRangeException.
                string[] strSkills = character["skills"].Value.Replace(" ", string.Empty).Split(',');
                for (int i = 0; i < strSkills.Length; i++)
                    charData.skills[i] = new CharacterSkillData(strSkills[i]);

                charData.speed = character["speed"].AsFloat;
                charData.radius = character["radius"].AsFloat;
                charData.visionDistance = character["vision_distance"].AsFloat;

                Characters.Add(charData.id, charData);
            });
        }



        private static void ParseSkills(JSONNode node)
        {
            Skills = new Dictionary<int, SkillData>();
            node.Children.ToList().ForEach(skill =>
            {
                SkillData skillData = new SkillData();
                skillData.id = skill["id"].AsInt;
                skillData.name = skill["name"].Value;
                // Any non-empty value, including "0", marks the skill active.
                skillData.isActive = !string.IsNullOrEmpty(skill["isActive"].Value);
                skillData.description_dialog = skill["description_dialog"].Value;
                skillData.description_level = skill["description_level"].Value;
                skillData.description_tree = skill["description_tree"].Value;
                skillData.description_coef = skill["description_coef"].AsFloat;
                skillData.description_coef_2 = skill["description_coef_2"].AsFloat;
                skillData.description_coef_3 = skill["description_coef_3"].AsFloat;
                skillData.effectname = skill["effect_name"].Value;
                // Spaces are removed and the value is split into one entry per line.
                skillData.parameters = skill["parameters"].Value.Replace(" ", string.Empty).Split('\n');

                Skills.Add(skillData.id, skillData);
            });
        }


        private static void ParseAbilities(JSONNode node)
        {
            Abilities = new Dictionary<string, AbilityData>();
            node.Children.ToList().ForEach(ability =>
            {
                AbilityData abilityData = new AbilityData();
                abilityData.id = ability["id"].Value;
                abilityData.title = ability["title"].Value;
                // Only the exact string "1" turns on auto; any other value leaves it false.
                abilityData.auto = ability["auto"].Value == "1";
                abilityData.parameters = ability["parameters"].Value.Replace(" ", string.Empty);

                Abilities.Add(abilityData.id, abilityData);
            });
        }


        private static void ParseItems(JSONNode node)
        {
            Items = new Dictionary<string, ItemData>();
            node.Children.ToList().ForEach(item =>
            {
                ItemData itemData = new ItemData();
                itemData.id = item["id"].Value;
                itemData.name = item["name"].Value;
                itemData.typeId = item["itemType"].AsInt;
                itemData.level = item["level"].AsInt;
                itemData.title = item["title"].Value;
                itemData.description = item["description"].Value;
                itemData.resource = item["resource"].AsFloat;
                itemData.parameters = item["parameters"].Value.Replace(" ", string.Empty);

                Items.Add(itemData.id, itemData);
            });
        }



        /// <summary>
        /// A missing save file gives a fresh instance with a null profile, which LocalValue then
        /// fills in.
        /// </summary>
        public static void Load()
        {
            Local = (CharactersStorage)SaveLoad.LoadData("Characters") ?? new CharactersStorage();
        }

        /// <summary>
        /// Reading LocalValue can trigger Init and Load when nothing is cached. The gold labels are
        /// refreshed after the file is written.
        /// </summary>
        public static void Save()
        {
            SaveLoad.SaveData(LocalValue, "Characters");
            StoragePlayerData.UpdateGoldLabels();
        }

        /// <summary>
        /// Saves a blank profile, then clears the cache so that LocalValue reloads it from disk and
        /// adds per-character entries for the configured ids.
        /// </summary>
        public static void ForceRewriteSaveFile()
        {
            Local = new CharactersStorage();
            Local.storagePlayerDataValue = new StoragePlayerData();
            Save();
            Local = null;
            Local = LocalValue;
        }
    }



    public static class SaveLoad
    {
        /// <summary>
        /// Writes the object with BinaryFormatter to a file under Application.persistentDataPath,
        /// replacing any existing file of that name.
        /// </summary>
        public static void SaveData(object data, string path)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.FileStream file = System.IO.File.Create(Application.persistentDataPath + "/" + path);
            bf.Serialize(file, data);
	        file.Close();
        }

        /// <summary>
        /// Returns null when the file does not exist; otherwise it deserializes whatever object
        /// graph was stored.
        /// </summary>
        public static object LoadData(string path)
        {
	        if(!System.IO.File.Exists(Application.persistentDataPath + "/" + path))
                return (null);


			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			System.IO.FileStream file = System.IO.File.Open(Application.persistentDataPath + "/" + path, System.IO.FileMode.Open);
	        object data = bf.Deserialize(file);
			file.Close();

	        return(data);
        }

        /// <summary>
        /// Reads a TextAsset from a Resources folder by path without extension. It logs an error
        /// and returns null when the asset is missing.
        /// </summary>
        public static JSONNode LoadJSON(string path)
        {
            TextAsset text = Resources.Load<TextAsset>(path);
            if (text != null)
            {
                string str = text.ToString();
                return JSON.Parse(str);
            }
            Debug.LogError("Cannot load game data!");

            return (null);
		}
	}


    [Serializable]
    public class StoragePlayerData
    {
        public static bool isMinimalRank;

        /// <summary>
        /// PlayerPrefs keys: these values live outside the binary save file.
        /// </summary>
        const string heartEnergyKey = "StoragePlayerData_heartEnergy";
        const string timeStampKey = "StoragePlayerData_timestamp";
        const string timeStampBoxItemKey = "StoragePlayerData_timestampItemBox";
        const string timeStampHeartItemKey = "StoragePlayerData_timestampHeartBox";
        
        /// <summary>
        /// One heart regenerates every 1800 seconds, up to maxHeartEnergyRegeneration.
        /// </summary>
        public const int secondsToRegenerateHeartEnergy = 1800;
        public const int secondsToRegenerateLootbox = 3600;
        public const int startHeartEnergyRegeneration = 5;
        public const int maxHeartEnergyRegeneration = 5;
        public const int startGold = 50;

        public const int inventorySlotsCount = 16;
        public const int maxlevel = 100;
        public const int maxSkillLvl = 3;
        public const int maxSkillSlots = 3;
        public const int maxItemSlots = 3;
        public const int stockItemsInInventory = 1;
        public const int minrank = 1;
        public const int maxrank = 9;
        public const int minrankpoints = 0;
        public const int maxrankpoints = 3;

        
        public int selectedSurvival = 0;
        public int selectedManiak = 0;


        /// <summary>
        /// The three inventory arrays run in parallel, one index per slot; the constructor marks
        /// empty slots with a null id and a count of -1.
        /// </summary>
        public string[] inventoryItem = new string[inventorySlotsCount];
        public int[] inventoryItemCount = new int[inventorySlotsCount];
        public float[] inventoryItemUsefullProgress = new float[inventorySlotsCount];
        public int gold = startGold;
        /// <summary>
        /// Keyed by character id; PrepareCharactersInDictionary adds an entry for each configured
        /// character.
        /// </summary>
        public Dictionary<int, StoragePlayerData_Character> dictionaryCharacters;


        public StoragePlayerData()
        {
            for (int i = 0; i < inventorySlotsCount; i++)
            {
                inventoryItem[i] = null;
                inventoryItemCount[i] = -1;
                inventoryItemUsefullProgress[i] = 0f;
            }

            dictionaryCharacters = new Dictionary<int, StoragePlayerData_Character>();
        }


        /// <summary>
        /// Goes through CharactersStorage.LocalValue, so the first access loads config and the save
        /// file.
        /// </summary>
        public static StoragePlayerData inst
        {
            get { return CharactersStorage.LocalValue.storagePlayerDataValue; }
        }


        public static List<UILabel> listOfHeartEnergyLabels = new List<UILabel>();
        /// <summary>
        /// Each label is registered once and set to the current value right away; later changes to
        /// heartEnergy update every registered label.
        /// </summary>
        public static void AddHeartEnergyLabel(UILabel l)
        {
            if (!listOfHeartEnergyLabels.Contains(l))
            {
                listOfHeartEnergyLabels.Add(l);
                l.text = inst.heartEnergy.ToString();
            }
        }

        public static List<UILabel> listOfGoldLabels = new List<UILabel>();
        /// <summary>
        /// Registered labels are refreshed by UpdateGoldLabels, which CharactersStorage.Save calls.
        /// </summary>
        public static void AddGoldLabel(UILabel l)
        {
            if (!listOfGoldLabels.Contains(l))
            {
                listOfGoldLabels.Add(l);
                l.text = inst.gold.ToString();
            }
        }

        public static void UpdateGoldLabels()
        {
            foreach (var item in listOfGoldLabels)
            {
                item.text = inst.gold.ToString();
            }
        }


        public int heartEnergy
        {
            get
            {
                // Stored in PlayerPrefs with a default of maxHeartEnergyRegeneration, so a new
                // install starts full.
                return UnityEngine.PlayerPrefs.GetInt(heartEnergyKey, maxHeartEnergyRegeneration);
            }

            set
            {
                // Negative values are clamped to 0. Each write also updates the labels and saves
                // the whole profile.
                if (value < 0)
                    value = 0;

                UnityEngine.PlayerPrefs.SetInt(heartEnergyKey, value);

                foreach (var item in listOfHeartEnergyLabels)
                {
                    item.text = value.ToString();
                }

                CharactersStorage.Save();
            }
        }


        public int timerBoxItem
        {
            // Stored only in PlayerPrefs with a default of 0. Unlike heartEnergy, it neither
            // updates labels nor calls Save.
            get
            {
                return UnityEngine.PlayerPrefs.GetInt(timeStampBoxItemKey, 0);
            }
            set
            {
                // Negative values are clamped to 0 before storing.
                if (value < 0)
                    value = 0;

                UnityEngine.PlayerPrefs.SetInt(timeStampBoxItemKey, value);
            }
        }

        public int timerBoxHeart
        {
            get
            {
                return UnityEngine.PlayerPrefs.GetInt(timeStampHeartItemKey, 0);
            }
            set
            {
                // Negative values are clamped to 0, the same as timerBoxItem.
                if (value < 0)
                    value = 0;

                UnityEngine.PlayerPrefs.SetInt(timeStampHeartItemKey, value);
            }
        }


        /// <summary>
        /// Adds a fresh entry for each configured character id that is missing and keeps saved
        /// progress for ids already present; each entry then has its rank limits enforced.
        /// </summary>
        public void PrepareCharactersInDictionary()
        {
            List<int> listOfCharacters = CharactersStorage.Characters.Keys.ToList();

            foreach (var item in listOfCharacters)
            {
                if (!dictionaryCharacters.ContainsKey(item))
                    dictionaryCharacters.Add(item, new StoragePlayerData_Character(item));
                dictionaryCharacters[item].Check();
            }
        }


        /// <summary>
        /// A stored 0 means no regeneration stamp has been recorded yet.
        /// </summary>
        public int GetLastRegenerationStamp()
        {
            return UnityEngine.PlayerPrefs.GetInt(timeStampKey, 0);
        }

        /// <summary>
        /// When hearts are full, no stamp exists, or the clock has not advanced, the stamp is moved
        /// to currentStamp. When less than one period has passed, the stamp is left alone so that
        /// elapsed time keeps building up.
        /// </summary>
        public void UpdateRegeneration(long currentStamp)
        {
            bool allFine = false;

            int heartEnergyCount = heartEnergy;
            if (heartEnergyCount >= maxHeartEnergyRegeneration)
            {
                allFine = true;
            }
            else
            {
                long lastRegeneration = GetLastRegenerationStamp();
                if (lastRegeneration == 0)
                {
                    allFine = true;
                }
                else
                {
                    // The difference is cast to int before being widened back to long.
                    long diffSeconds = (int)(currentStamp - lastRegeneration);

                    if (diffSeconds <= 0)
                    {
                        allFine = true;
                    }
                    else
                    {
                        // Example: 2 hearts, stamp 1000, current 5000 gives 4000 seconds and 2
                        // whole periods. Energy becomes 4, and the stamp becomes 1000 + 3600 =
                        // 4600, so the leftover 400 seconds count toward the next heart.
                        int diffRegens = (int)(diffSeconds / secondsToRegenerateHeartEnergy);
                        if (diffRegens > 0)
                        {
                            int possibleNewHeartEnergy = heartEnergyCount + diffRegens;
                            if (possibleNewHeartEnergy >= maxHeartEnergyRegeneration)
                            {
                                // Reaching the cap discards partial progress; allFine then moves
                                // the stamp to currentStamp.
                                heartEnergy = maxHeartEnergyRegeneration;
                                allFine = true;
                            }
                            else
                            {
                                // The setter saves the profile; the stamp is then advanced by
                                // whole periods only.
                                heartEnergy += diffRegens;
                                currentStamp = lastRegeneration + secondsToRegenerateHeartEnergy * diffRegens;

                                // The stamp is written as an int, like every other PlayerPrefs
                                // value here.
                                UnityEngine.PlayerPrefs.SetInt(timeStampKey, (int)currentStamp);
                            }
                        }
                    }
                }
            }

            if (allFine)
            {
                UnityEngine.PlayerPrefs.SetInt(timeStampKey, (int)currentStamp);
            }

        }
    }



    [Serializable]
    public class StoragePlayerData_Character
    {
        public int id;
        
        /// <summary>
        /// New characters start at level 1 and rank 1; Check raises any lower saved rank or
        /// rankPoints to the minimums.
        /// </summary>
        public int level = 1;
        public int exp;

        public string[] itemSlots = null;
        public float[] itemSlotsUsefull = null;

        public int[] skillSlots = null;
        /// <summary>
        /// Holds ten per-skill levels, matching the ten skill slots in CharacterData.
        /// </summary>
        public int[] skillLevels = new int[10];

        public int rank = 1;
        public int rankPoints;

        public StoragePlayerData_Character(int idValue)
        {
            id = idValue;

            itemSlots = new string[StoragePlayerData.maxItemSlots];
            itemSlotsUsefull = new float[StoragePlayerData.maxItemSlots];
            // The loop below bounds both arrays by maxItemSlots, which matches maxSkillSlots
            // because both are 3; -1 marks an empty skill slot.
            skillSlots = new int[StoragePlayerData.maxSkillSlots];

            for (int i = 0; i < StoragePlayerData.maxItemSlots; i++)
            {
                itemSlots[i] = null;
                itemSlotsUsefull[i] = 0;
                skillSlots[i] = -1;
            }
        }

        public int nextLevelExp
        {
            get
            {
                // When there is no experience entry for the next level, the result is
                // int.MaxValue, so exp never reaches it.
                if (!CharactersStorage.LevelExperience.ContainsKey(level + 1))
                    return int.MaxValue;

                return (CharactersStorage.LevelExperience[level + 1]);
            }
        }

        public bool isWoman
        {
            // True only for character ids 1 and 3.
            get { return (id == 1 || id == 3); }
        }

        /// <summary>
        /// Raises rank and rankPoints to their minimums only; the maximums maxrank and
        /// maxrankpoints are not applied here.
        /// </summary>
        public void Check()
        {
            if (rank < StoragePlayerData.minrank)
                rank = StoragePlayerData.minrank;

            if (rankPoints < StoragePlayerData.minrankpoints)
                rankPoints = StoragePlayerData.minrankpoints;
        }
    }
}
