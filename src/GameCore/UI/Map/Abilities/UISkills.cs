/*
 * Creates a UISkillButton under each slot object and fills them from the player's character
 * controller after a 0.1-second delay. InitInternal puts the special, active abilities into slots
 * in order and leaves the rest empty. InitInternalPassive hides every slot, packs the current
 * character's passive skills from the first slot on, and moves the panel to a fixed x depending on
 * whether the character is a survivor.
 */
using System;
using System.Linq;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Lobby;
using GameCore.Data;
using GameCore.UI.Prefab;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UISkills : MonoBehaviour
    {
        public GameObject[] slots;
        private UISkillButton[] _slots;

        private bool isAwaked;

        private void Awake()
        {
            if (isAwaked)
            {
                return;
            }

            isAwaked = true;

            _slots = new UISkillButton[slots.Length];
            int index = 0;
            foreach (var slot in slots)
            {
                UISkillButton newObj = NGUITools.AddChild(slot, PrefabCollection.GetPrefab<UISkillButton>()).GetComponent<UISkillButton>();
                _slots[index++] = newObj;
            }

        }

        public void Init()
        {
            Awake();

            // Invoked by name, so renaming InitInternal breaks the delayed call.
            this.Invoke("InitInternal", 0.1f);
        }

        private void InitInternal()
        {
            Awake();

            CharController controller = Level.instance.characterController;
            
            if(controller == null){
                return;   
            }

            // Only abilities that are both special and active get a slot, in the controller's list
            // order.
            System.Collections.Generic.List<BaseAbility> abilities = controller.abilities.Where(val => val.special && val.active).ToList();

            for (int i = 0; i < _slots.Length; i++)
                _slots[i].Init(abilities.Count <= i ? null : abilities[i]);
        }



        public void InitPassive()
        {
            Awake();

            this.Invoke("InitInternalPassive", 0.1f);
        }

        private void InitInternalPassive()
        {
            Awake();

            CharController controller = Level.instance.characterController;
            
            if(controller == null){
                return;   
            }

            int i;
            for (i = 0; i < _slots.Length; i++)
            {
                ReactiveUI.SetActiveSafe(_slots[i].gameObject, false);
            }
            
            i = 0;

            // The current user must already be set, since its character id selects the saved
            // character data.
            int index = LobbyController.currentUser.characterId;
            for (int j = 0; j < StoragePlayerData.inst.dictionaryCharacters[index].skillSlots.Length; j++)
            {
                int skillSlotIndex = StoragePlayerData.inst.dictionaryCharacters[index].skillSlots[j];
                
                // A negative index marks an empty skill slot.
                if (skillSlotIndex < 0)
                {
                    continue;
                }

                CharactersStorage.CharacterSkillData skill = CharactersStorage.Characters[index].skills[skillSlotIndex];
                int level = StoragePlayerData.inst.dictionaryCharacters[index].skillLevels[skillSlotIndex];

                // Only skills whose definition is not active are shown here, packed one after
                // another from the first slot; there must be no more such skills than slots.
                if (!CharactersStorage.Skills[skill.id].isActive)
                {
                    _slots[i].InitPassiveSkill(skill, level);
                    ReactiveUI.SetActiveSafe(_slots[i].gameObject, true);
                    ++i;
                }
            }

            if(CharactersStorage.charactersSurvivals.Contains(index)){
                // Adding (−x + c) sets x to exactly c, e.g. x = −300 gives −300 + 90 = −210 for a
                // survivor character and −220 otherwise.
                base.transform.localPosition += Vector3.right * (-base.transform.localPosition.x + (-210f));
            }else{
                base.transform.localPosition += Vector3.right * (-base.transform.localPosition.x + (-220f));
            }
        }
    }
}
