/*
 * Creates one UIItemButton under each slot object on Awake, and Init binds each button to the
 * matching slot of the player's character controller one second later.
 */
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Abilities.Items;
using GameCore.UI.Prefab;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UIItems : MonoBehaviour
    {
        public GameObject[] slots;

        private UIItemButton[] _slots;

        private bool isAwaked;

        private void Awake()
        {
            // Init calls Awake directly, so the guard keeps the buttons from being created twice.
            if (isAwaked)
            {
                return;
            }
            isAwaked = true;

            _slots = new UIItemButton[slots.Length];
            int index = 0;
            foreach (var slot in slots)
            {
                _slots[index++] = NGUITools.AddChild(slot, PrefabCollection.GetPrefab<UIItemButton>()).GetComponent<UIItemButton>();
            }
        }


        public void Init()
        {
            Awake();

            // InitInternal is invoked by name with a one-second delay, so the method name must
            // stay as it is.
            this.Invoke("InitInternal", 1f);
        }

        private void InitInternal()
        {
            CharController controller = Level.instance.characterController;
            
            // Without a character controller, the buttons are left unbound.
            if(controller == null){
                return;   
            }

            for (int i = 0; i < _slots.Length; i++)
                _slots[i].Init(controller.slots[i]);
        }
    }
}
