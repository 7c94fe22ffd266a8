/*
 * Shows the level-up panel. Init plays the new-level sound, starts staggered tweens for the
 * background, the character block and the close button, then fills the character card that matches
 * the character's group and hides the other one. Update keeps the positioner's layout current
 * every frame, and closing only deactivates the object.
 */
using UnityEngine;
using GameCore.Common;
using GameCore.UI.MainMenu;
using GameCore.UI.Common;
using GameCore.Common.AudioSystem;
using ResourceCollection;
using Galvaro.Tools;
using GameCore.Data;
using System.Linq;
using System;
using GameCore.Enums;

namespace GameCore.UI.LevelUp
{
    public class UILevelUp : UnityEngine.MonoBehaviour, GameCore.UI.Common.UIRootNode
    {
        public const float tweensDuration = 0.45f;
        public const float tweensDelay = 0.4f;
        public TweenAlpha backgroundTA;
        public TweenScale buttonTS;
        public UILevelUp_Character characterSurvival;
        public UILevelUp_Character characterManiak;
        public GalvaroSimpleButton btnClose;
        public GalvaroWidgetPositioner positioner;

        public static UILevelUp instance { get { return GameCore.Common.StateMachine.PanelPool.Get<UILevelUp>(); } }

        public static void InitTween(UITweener tw, int stage, float additionalDelay = 0f)
        {
            GalvaroTweensAnimator.SetNull(tw);
            tw.duration = tweensDuration;
            // The delay grows with the stage: stages 0, 2 and 6, as used by Init, give 0, 0.8 and
            // 2.4 s.
            tw.delay = tweensDelay * stage + additionalDelay;
            GalvaroTweensAnimator.PlayFormStart(tw);
            // The wind sound uses the button tween's delay, so it plays as the button appears.
            if (tw == instance.buttonTS)
                GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.WindowOpenWind, tw.delay);
        }

        private void Awake()
        {
            EventDelegate.Add(btnClose.onClick, () => {
                AudioManager.Play(AudioList.MenuClick);
                Hide();
            });
        }

        public void Init(int characterId)
        {
            GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.NewLevel, 0.2f);

            InitTween(this.backgroundTA, 0, 0f);
            InitTween(this.positioner.GetComponent<TweenScale>(), 2, 0f);
            InitTween(this.buttonTS, 6, 0f);

            // Any id not in charactersSurvivals goes to characterManiak.
            if(GameCore.Data.CharactersStorage.charactersSurvivals.Contains(characterId))
            {
                characterSurvival.Init(characterId);
                characterManiak.Hide();
            }
            else
            {
                characterSurvival.Hide();
                characterManiak.Init(characterId);
            }
            gameObject.SetActive(true);
        }

        void Update()
        {
            positioner.ForceUpdate();
        }

        public void Hide()
        {
            ReactiveUI.SetActiveSafe(gameObject, false);
        }
    }
}
