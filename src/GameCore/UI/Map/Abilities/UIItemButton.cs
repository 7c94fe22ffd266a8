/*
 * Drives one inventory slot button. Init binds the button to a slot cell and calls Fill on every
 * change. A click sends a UseItem action for the held item, and a press held longer than
 * longClickDuration enlarges the button so that ending a drag sends DropItem. The two progress
 * callbacks draw the cooldown on the button sprite and the item's resource on the bar.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Abilities.Items;
using GameCore.Common.Game.Items;
using GameCore.Data;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public partial class UIItemButton : MonoBehaviour
    {
        public Cell<BaseItem> slot;
        public BaseItem item;
        public UI2DSprite backFrame, back, icon, selection;
        public UIButton button;
        public UILabel amount;
        public UIItemResourceBar progressBar;
        public UIEventTrigger pressEvent;

        private bool pressed;
        private float longClickDuration = 0.2f;
        /// <summary>
        /// Time of the last press from Time.realtimeSinceStartup, so the long-press timing ignores
        /// the game's time scale.
        /// </summary>
        private float lastPress = -1f;

        private ConnectionCollector tails;
        private ConnectionCollector slotTails = new ConnectionCollector();
        private bool isAwaked;

        private void Awake()
        {
            // Init calls Awake itself, so the guard keeps the press, release, drag and click
            // handlers from being added twice.
            if(isAwaked){
                return;     
            }
            isAwaked = true;

            EventDelegate.Add(pressEvent.onPress, OnPress);
            EventDelegate.Add(pressEvent.onRelease, OnRelease);
            EventDelegate.Add(pressEvent.onDragEnd, OnDragEnd);

            EventDelegate.Add(button.onClick, OnClick);

            // Created here, so Clear has nothing to dispose before the first Awake.
            tails = new ConnectionCollector();
        }


        /// <summary>
        /// Each Init ends the binding on the former slot. The binding is kept apart from tails,
        /// which Fill clears.
        /// </summary>
        public void Init(Cell<BaseItem> slot)
        {
            Awake();

            this.slot = slot;
            slotTails.Dispose();
            
            slot.Bind((val) =>
            {
                Fill();
            }).AddTo(slotTails);
        }

        private void Clear()
        {
            if(tails != null){
                tails.Dispose();
            }
        }

        private void OnClick()
        {
            // The check only picks the click or error sound; the UseItem action is sent either
            // way.
            if(item.AnalizeAbility()){
                AudioManager.Play(AudioList.MenuClick);
            }else{
                AudioManager.Play(AudioList.MenuClickError);    
            }

            ActionManager.Input(Level.instance.characterController.playerObject, ActionManager.PlayerAction.UseItem, item);
        }

        private void OnPress()
        {
            lastPress = Time.realtimeSinceStartup;
            pressed = true;
        }

        private void OnRelease()
        {
            pressed = false;
        }

        private void FixedUpdate()
        {
            // The button is scaled to 1.2 while a press is held past the long-press time, showing
            // that a drag will drop the item.
            if (longClickDuration > 0)
                transform.localScale = pressed && (Time.realtimeSinceStartup - lastPress) > longClickDuration ? Vector3.one * 1.2f : Vector3.one;
        }

        private void OnDragEnd()
        {
            if (pressed && (Time.realtimeSinceStartup - lastPress) > longClickDuration)
            {
                // Releases right after dropping, so the enlarged scale resets and a later drag end
                // cannot drop again.
                ActionManager.Input(Level.instance.characterController.playerObject, ActionManager.PlayerAction.DropItem, item);
                OnRelease();
            }
        }
        
        private void OnCooldownProgress( float val) {
            if (this.button != null) {
                // Drawn inverted: cooldown progress 0.3 leaves 70 percent of the sprite filled.
                this.button.GetComponent<UI2DSprite>().fillAmount = 1f - val;
            }
        }
        
        private void OnResourceProgress( float val) {
            if (this.progressBar != null) {
                this.progressBar.SetProgress(val);
            }
        }
    }
}
