/*
 * Shows one skill slot. Init binds an active ability's icon and cooldown, or shows an empty,
 * dimmed slot for null. InitPassiveSkill shows a passive skill's icon as a non-clickable display.
 * Update keeps the autocast frame in step with the ability every frame, and a click either toggles
 * autocast or uses the ability.
 */
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.Pools;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UISkillButton : MonoBehaviour
    {
        public BaseAbility ability;
        public UI2DSprite border;
        public UI2DSprite icon;
        public UIButton button;
        public GameObject autocastFrame;

        private ConnectionCollector tails;
        private bool isAwaked;

        private void Awake()
        {
            // Init and InitPassiveSkill call Awake first, so the guard stops the click handler
            // from being added twice.
            if (isAwaked)
            {
                return;
            }

            isAwaked = true;

            EventDelegate.Add(button.onClick, OnClick);

            tails = new ConnectionCollector();
        }

        public void Init(BaseAbility ability)
        {
            Awake();

            // Disposes the previous cooldown binding before a new ability is bound.
            Clear();

            this.ability = ability;
            
            ReactiveUI.SetActiveSafe(this.button, ability != null);
            // An empty slot hides the button and draws the border at 35 percent opacity.
            this.border.alpha = ability == null ? .35f : 1f;

            if (ability == null)
                return;

            ResourceCollection.MainResourcesCollection.GetSkill_Icon(ability.skillId, ability.skillLevel, icon);
            // The icon is loaded into the icon sprite first and then reused as the button's normal
            // sprite.
            this.button.normalSprite2D = icon.sprite2D;

            ability.cooldownCell.Bind(val =>
            {
                // Drawn inverted: cooldown 0.4 leaves the sprite 60 percent filled.
                button.GetComponent<UI2DSprite>().fillAmount = 1f - val;
            }).AddTo(tails);
            
            UpdateAutocasrFrame();
        }

        public void InitPassiveSkill(CharactersStorage.CharacterSkillData skill, int level)
        {
            Awake();

            Clear();

            ResourceCollection.MainResourcesCollection.GetSkill_Icon(skill.id, level, icon);
            icon.color = Color.white;
            icon.shader = ResourceCollection.ShadersCollection.inst.shaderColored;

            ReactiveUI.SetActiveSafe(icon.transform.parent.gameObject, true);
            // Both the button and its collider are turned off, so a passive skill cannot be
            // clicked.
            button.enabled = false;
            button.GetComponent<BoxCollider>().enabled = false;
            border.alpha = 1f;
        }

        private void Update()
        {
            // Polled every frame, since autocast state has no binding here.
            UpdateAutocasrFrame();
        }

        private void UpdateAutocasrFrame()
        {
            if (ability == null)
            {
                ReactiveUI.SetActiveSafe(autocastFrame, false);
            }
            else
            {
                ReactiveUI.SetActiveSafe(autocastFrame, ability.isActiveAutocast);
            }
        }

        private void Clear()
        {
            if(tails != null){
                tails.Dispose();
            }
        }

        private void OnClick()
        {
            AudioManager.Play(AudioList.MenuClick);

            // Autocast hit abilities toggle their autocast state on click instead of being used.
            if (ability is BaseHitAutocast)
            {
                ActionManager.Input(Level.instance.characterController.playerObject, ActionManager.PlayerAction.SetAbilityAutocast, ability);
            }
            else
            {
                ActionManager.Input(Level.instance.characterController.playerObject, ActionManager.PlayerAction.UseAbility, ability);
            }
        }
    }
}
