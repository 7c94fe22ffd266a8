/*
 * Shows a button above a map object for one ability, placed with UIFollowTarget. Init registers
 * the button in a static map keyed by target, loads its art, binds the border fill to the
 * ability's progress on that target and chooses a height for the target type. UpdateState switches
 * visibility and gray or coloured shaders from the ability status, and FixedUpdate keeps the
 * offset and the click area in step with the target state and the busy flag. Clicks go to the
 * player's MoveController, and PlayNumericAnimation uses the static map to spawn a number over the
 * button for a target.
 */
using System.Collections.Generic;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Data.Pools;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map.NumericAnimation;
using UnityEngine;

namespace GameCore.UI.Map.Abilities
{
    public class UIAbilityButton : MonoBehaviour
    {
        public IMapObject target;
        public BaseAbility ability;

        public GameObject container;
        public UIButton button;
        public UI2DSprite border;
        public UILabel text;

        private PlayerObject survivalTarget;

        private BoxCollider btnColliderValue;
        /// <summary>
        /// Side length of the square click collider in its normal and busy states.
        /// </summary>
        private const float sizeMin = 140f, sizeMax = 420f;

        /// <summary>
        /// Fetched from the button on first use and cached after that.
        /// </summary>
        private BoxCollider btnCollider
        {
            get
            {
                if (btnColliderValue == null)
                {
                    btnColliderValue = button.GetComponent<BoxCollider>();
                }

                return btnColliderValue;
            }
        }

        private UIFollowTarget followValue;
        private UIFollowTarget follow
        {
            get
            {
                if (followValue == null)
                {
                    followValue = gameObject.GetComponent<UIFollowTarget>();
                }

                return followValue;
            }
        }

        private ConnectionCollector tails = new ConnectionCollector();

        public void Init(IMapObject target, BaseAbility ability)
        {
            // Only the first button registered for a target is kept; a later button for the same
            // target leaves the existing entry in place.
            if (!dictionaryElements.ContainsKey(target))
            {
                dictionaryElements.Add(target, this);
            }

            survivalTarget = null;

            this.target = target;
            this.ability = ability;

            this.text.text = ability.ability.title;
            // A maniac carrier's title uses the "bad" colour and every other role uses the "good"
            // colour.
            this.text.color = ability.carrier.state.role == Role.Maniac ? UIMapNumericAnimation.inst.colorBad : UIMapNumericAnimation.inst.colorGood;


            this.button.normalSprite2D = Resources.Load<Sprite>("Textures/Actions/" + ability.ability.id);
            // The border sprite name ends with the role's enum name, as produced by the "G"
            // format.
            this.border.sprite2D = Resources.Load<Sprite>("Textures/Actions/Border" + ability.carrier.state.role.ToString("G"));




            EventDelegate.Add(button.onClick, OnClick);

            // A button made ready again lets go of the progress it showed before.
            tails.Dispose();
            this.ability.GetProgressCell(target).Bind((val) =>
            {
                // Progress is drawn inverted: a value of 0.25 leaves the border 75 percent filled.
                border.fillAmount = 1f - val;
            }).AddTo(tails);


            // Any extra offset from a hanged survivor is reset. Targets that are not a Generator,
            // Chest or PlayerObject keep whatever relativePosition the component already had.
            follow.offsetPosition = Vector3.zero;
            if((target as Generator) != null)
            {
                follow.relativePosition = Vector3.up * 80f;
            }
            else if ((target as Chest) != null)
            {
                follow.relativePosition = Vector3.up * 50f;
            }
            else if((target as PlayerObject) != null)
            {
                PlayerObject playerTarget = target as PlayerObject;

                if (playerTarget.state.role == Role.Maniac)
                {
                    follow.relativePosition = Vector3.up * 100f;
                }
                else
                {
                    // Only a survivor target is remembered, so FixedUpdate can lift the button
                    // while that survivor is hanged.
                    survivalTarget = playerTarget;

                    follow.relativePosition = Vector3.up * 150f;
                }
            }
        }

        public void UpdateState(AbilityStatus status)
        {
            // These rely on the status enum order NotReady < Available < Active, so each flag
            // implies the ones before it, e.g. Active sets all three.
            bool cdRun = status >= AbilityStatus.NotReady;
            bool cdEnded = status >= AbilityStatus.Available;
            bool isActive = status >= AbilityStatus.Active;

            ReactiveUI.SetActiveSafe(this.container, cdRun);
            // The title appears only while the ability is active and currently aimed at this
            // button's own target.
            ReactiveUI.SetActiveSafe(this.text, isActive && this.ability.target == this.target);

            this.button.GetComponent<UI2DSprite>().shader = !cdEnded ? ResourceCollection.ShadersCollection.inst.shaderGray : ResourceCollection.ShadersCollection.inst.shaderColored;
            this.border.shader = !cdEnded ? ResourceCollection.ShadersCollection.inst.shaderGray : ResourceCollection.ShadersCollection.inst.shaderColored;
        }
        
        private void FixedUpdate()
        {
            if (survivalTarget != null)
            {
                if (survivalTarget.state.state.value == PlayerState.Hanged)
                {
                    // A hanged survivor's button is lifted a further 100 units, on top of its
                    // 150-unit relative height.
                    follow.offsetPosition = Vector3.up * 100f;
                }
                else
                {
                    follow.offsetPosition = Vector3.zero;
                }
            }

            // The collider grows to 420 while the ability is busy and goes back to 140 otherwise;
            // each check avoids setting the size again on every tick.
            if (this.ability.busy)
            {
                Vector3 size = btnCollider.size;

                if (size.x == sizeMin)
                {
                    btnCollider.size = Vector3.one * sizeMax;
                }
            }
            else
            {
                if (btnCollider.size.x != sizeMin)
                {
                    btnCollider.size = Vector3.one * sizeMin;
                }
            }
        }

        private void OnDestroy()
        {
            EventDelegate.Remove(button.onClick, OnClick);
            tails.Dispose();
            // The entry is removed only when it points at this instance, so destroying a button
            // that never owned its target leaves the owner registered.
            if (target != null && dictionaryElements.ContainsKey(target) && dictionaryElements[target] == this)
            {
                dictionaryElements.Remove(target);
            }
        }

        private void OnClick()
        {
            if (!this.ability.active)
            {
                AudioManager.Play(AudioList.MenuClickError);

                // The disabled text is added to the dialog message list with an NGUI colour tag in
                // front.
                GameCore.UI.Common.UIDialogs.listOfMessages.Add("[A9F688FF]" + this.ability.disabledText);

                return;
            }

            if (ability.busy)
            {
                AudioManager.Play(AudioList.MenuClickError);

                return;
            }


            AudioManager.Play(AudioList.MenuClick);

            // A usable click is passed to the MoveController on the player's character object
            // along with this ability and target.
            Level.instance.characterController.gameObject.GetComponent<MoveController>().Input(ability, target);
        }

        /// <summary>
        /// Shared by every ability button: at most one button per map object, added in Init and
        /// removed in OnDestroy.
        /// </summary>
        private static Dictionary<IMapObject, UIAbilityButton> dictionaryElements = new Dictionary<IMapObject, UIAbilityButton>();

        public static void PlayNumericAnimation(IMapObject target, float value)
        {
            if(value != 0f && dictionaryElements.ContainsKey(target))
            {
                // The value is scaled by 100 and rounded, e.g. 0.07 gives 7 and -0.07 gives -7; a
                // value such as 0.004 rounds to 0 and takes the else branch.
                int newValue = Mathf.RoundToInt(value * 100f);

                if (newValue > 0)
                {
                    // For 7 the second argument is 50 + 5·7 = 85; the else branch uses 50 − 5·n,
                    // so -7 also gives 85 and the number grows with its magnitude either way.
                    UIMapNumericAnimation.inst.Init(
                        newValue.ToString(),
                        50 + 5 * newValue,
                        dictionaryElements[target].transform,
                        newValue >= 0
                    );
                }
                else
                {
                    UIMapNumericAnimation.inst.Init(
                        newValue.ToString(),
                        50 - 5 * newValue,
                        dictionaryElements[target].transform,
                        newValue >= 0
                    );
                }
            }

        }
    }
}
