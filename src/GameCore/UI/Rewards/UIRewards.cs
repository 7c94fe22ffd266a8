/*
 * Shows the end-of-match rewards panel. Init snapshots the character, has RewardsController
 * compute the exp, and fills reward tiles in order with a staggered scale-in. It then picks title
 * text, background and colour from the outcome, ranks up on a win and sends a statistic. Last, it
 * tweens the exp counter and shows the close button once the counter finishes. The close button
 * grants the computed exp to the stored character id, resets the reward state and returns to
 * character selection; totalRewardExp is shared through RewardsController between these two
 * moments.
 */
using System.Collections.Generic;

using GameCore.Common;
using GameCore.Common.AudioSystem;
using static GameCore.Common.StateMachine;
using GameCore.Data;
using GameCore.UI.Common;
using GameCore.UI.CharacterSelection;

using Net;

using Galvaro.Tools;

using UnityEngine;


namespace GameCore.UI.Rewards
{
    public class UIRewards : MonoBehaviour, UIRootNode
    {
        /// <summary>
        /// Resolved from the panel pool on each access rather than cached.
        /// </summary>
        public static UIRewards instance { get { return StateMachine.PanelPool.Get<UIRewards>(); } }
        /// <summary>
        /// Init calls Awake directly, so this guard makes tile creation and the click handler run
        /// once whether Unity or Init gets there first.
        /// </summary>
        private bool isAwaked = false;

        public TweenAlpha blackBackTA;

        public UI2DSprite sprBackground;
        public UILabel labelTitle;
        public UILabel labelTitleSecond;
        public GameObject prefabRewardElement;
        public TweenValue rewardTV;
        public UILabel labelReward;

        public GalvaroSimpleButton btnClose;

        public Sprite sprBackSurvivalsWin;
        public Sprite sprBackSurvivalsLose;

        public Sprite sprBackManiakWin;
        public Sprite sprBackManiakLose;

        public Color titleColorWin, titleColorLose;


        /// <summary>
        /// Holds the prefab itself plus seven clones: eight tiles in two rows of four.
        /// </summary>
        List<UIRewards_Element> listOfElements = new List<UIRewards_Element>();

        private int charId = -1;



        void Awake()
        {
            if (isAwaked)
            {
                return;
            }
            else
            {
                isAwaked = true;
            }

            listOfElements.Add(prefabRewardElement.GetComponent<UIRewards_Element>());

            // i is the row and j the column; (0,0) is skipped because the prefab already sits
            // there. Tiles are spaced 185 units, so i = 1, j = 2 lands at the prefab position +
            // (370, −185).
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if ((i + j) == 0)
                    {
                        continue;
                    }

                    UIRewards_Element elem = NGUITools.AddChild(prefabRewardElement.transform.parent.gameObject, prefabRewardElement).GetComponent<UIRewards_Element>();
                    elem.transform.localPosition = prefabRewardElement.transform.localPosition + Vector3.right * j * 185 + Vector3.down * i * 185;

                    listOfElements.Add(elem);
                }
            }

            // Exp must be granted before ResetRewards, which zeroes totalRewardExp.
            EventDelegate.Add(btnClose.onClick, () =>
                {
                    AudioManager.Play(AudioList.MenuClick);

                    StoragePlayerDataOperations.AddExpirience(charId, RewardsController.totalRewardExp);
                    RewardsController.ResetRewards();

                    // Reopens selection on the maniac or survivor side depending on the character
                    // that played.
                    UICharacterSelection.instance.InitScreen(CharactersStorage.charactersManiaks.Contains(charId));
                    ReactiveUI.SetActiveSafe(gameObject, false);
                    CharactersStorage.Save();
                }
            );
        }

        /// <summary>
        /// Entry point for showing the panel; Awake runs first so the tile list exists before the
        /// SetNull loop.
        /// </summary>
        public void Init()
        {
            Awake();

            UIDialogs.inst.ForcedFinish();


            // Kept in a field because the close handler needs the same id later.
            charId = Level.playerCharacter.state.character.id;

            // Must precede Recalculate so escapedPlayersCount is fresh and the total starts at
            // zero.
            RewardsController.PrepareRewardCalculation();

            bool isManiac = CharactersStorage.charactersManiaks.Contains(charId);


            Server.Game.GameLogic.SaveItemsToInventory(Level.playerCharacter.playerObject);



            // Hides every tile left from a previous showing; only tiles given a reward below
            // become visible again.
            foreach (var elem in listOfElements)
            {
                elem.SetNull();
            }

            // Index of the next free tile and its animation step; after the post-increment,
            // reiwardCount - 1 is the tile's own index. At most 6 survivor tiles or 7 maniac tiles
            // are used, within the 8 created.
            int reiwardCount = 0;
            



            if (!isManiac)
            {
                // Must run before the checks below, which read the fields it fills.
                RewardsController.rewardSurvival.Recalculate();

                if (RewardsController.rewardSurvival.generatorsRepaired > 0)
                {
                    listOfElements[reiwardCount++].Init(7, RewardsController.rewardSurvival.generatorsRepaired, 
                        "Починка генераторов", reiwardCount - 1);
                }

                if (RewardsController.rewardSurvival.playersHeal > 0)
                {
                    listOfElements[reiwardCount++].Init(6, RewardsController.rewardSurvival.playersHeal, 
                        "Лечение союзников", reiwardCount - 1);
                }

                if (RewardsController.rewardSurvival.playersFree > 0)
                {
                    listOfElements[reiwardCount++].Init(9, RewardsController.rewardSurvival.playersFree, 
                        "Спасение союзника", reiwardCount - 1);
                }

                if (RewardsController.rewardSurvival.isEscaped)
                {
                    // forceX false with value 1 leaves the value text blank instead of "x1".
                    listOfElements[reiwardCount++].Init(8, 1, "Убежал", reiwardCount - 1, false);

                    if (RewardsController.escapedPlayersCount - 1 > 0) // кроме меня еще кто-то спасся
                    {
                        listOfElements[reiwardCount++].Init(10, RewardsController.escapedPlayersCount - 1, 
                            "Союзников спаслось", reiwardCount - 1);
                    }
                }

                // rankBonus was set by the Recalculate call above; the tile shows the percent as
                // its value and the rank number as its rank text.
                if (RewardsController.rankBonus > 0)
                {
                    listOfElements[reiwardCount++].Init(11, string.Format("+{0}%", RewardsController.rankBonus), 
                        RewardsController.rank.ToString(), "Бонус за ранг", reiwardCount - 1);
                }
            }
            else
            {
                RewardsController.rewardManiak.Recalculate();

                if (RewardsController.maniakHitCount > 0)
                {
                    listOfElements[reiwardCount++].Init(2, RewardsController.maniakHitCount, 
                        "Ранено жертв", reiwardCount - 1);
                }

                if (RewardsController.maniakCatchCount > 0)
                {
                    listOfElements[reiwardCount++].Init(3, RewardsController.maniakCatchCount, 
                        "Поймано жертв", reiwardCount - 1);
                }

                // maniakKillCount here is the 4-minus-escaped figure from Recalculate, not a
                // counted value.
                if (RewardsController.maniakKillCount > 0)
                {
                    listOfElements[reiwardCount++].Init(1, RewardsController.maniakKillCount, 
                        "Убито жертв", reiwardCount - 1);
                }

                if (RewardsController.maniakDoorCount > 0)
                {
                    listOfElements[reiwardCount++].Init(13, RewardsController.maniakDoorCount, 
                        "Сломано дверей", reiwardCount - 1);
                }

                if (RewardsController.maniakGeneratorCount > 0)
                {
                    listOfElements[reiwardCount++].Init(14, RewardsController.maniakGeneratorCount, 
                        "Сломано генераторов", reiwardCount - 1);
                }


                if (RewardsController.escapedPlayersCount == 0)
                {
                    listOfElements[reiwardCount++].Init(8, 1, "Полная победа", reiwardCount - 1, false);
                }

                if (RewardsController.rankBonus > 0)
                {
                    listOfElements[reiwardCount++].Init(12, string.Format("+{0}%", RewardsController.rankBonus), 
                        RewardsController.rank.ToString(), "Бонус за ранг", reiwardCount - 1);
                }

            }



            bool isWin = false;

            if (isManiac)
            {
                // Counts outside 0–4 match no case and leave both titles unchanged.
                switch (RewardsController.escapedPlayersCount)
                {
                    case 0:
                        labelTitle.text = "Вы убили всех!";
                        labelTitleSecond.text = "Да пребудет с вами зло";
                        break;

                    case 1:
                        labelTitle.text = "Вы убили трех жертв";
                        labelTitleSecond.text = "Но одна жертва спаслась";
                        break;

                    case 2:
                        labelTitle.text = "Вы убили двух жертв";
                        labelTitleSecond.text = "Но две жертвы спаслись";
                        break;

                    case 3:
                        labelTitle.text = "Вы убили одну жертву";
                        labelTitleSecond.text = "Но три жертвы спаслись";
                        break;

                    case 4:
                        labelTitle.text = "Вы упустили всех";
                        labelTitleSecond.text = "Плохая охота сегодня";
                        break;
                }

                isWin = RewardsController.escapedPlayersCount == 0;

                if (isWin)
                {
                    sprBackground.sprite2D = sprBackManiakWin;
                }
                else
                {
                    sprBackground.sprite2D = sprBackManiakLose;
                }
            }
            else
            {
                // Win is read from the player state here, while the exp bonus used the isEscaped
                // flag.
                bool suviv_win = PlayerObject.ourPlayerObject.state.state.value == PlayerState.Escaped;

                if (suviv_win)
                {
                    labelTitle.text = "Вы спаслись!";

                    // Subtracting one excludes the local player; zero allies falls to the default.
                    switch (RewardsController.escapedPlayersCount - 1)
                    {
                        case 1:
                            labelTitleSecond.text = "И один ваш друг тоже";
                            break;

                        case 2:
                            labelTitleSecond.text = "И два ваших друга тоже";
                            break;

                        case 3:
                            labelTitleSecond.text = "И все ваши друзья тоже";
                            break;

                        default:
                            labelTitleSecond.text = "Но остальные еще в опасности";
                            break;
                    }
                }
                else
                {
                    labelTitle.text = "Вас убили";

                    // No subtraction here, since a killed player is not among the escaped.
                    switch (RewardsController.escapedPlayersCount)
                    {
                        case 1:
                            labelTitleSecond.text = "Но один ваш друг спасся";
                            break;

                        case 2:
                            labelTitleSecond.text = "Но два ваших друга спаслись";
                            break;

                        case 3:
                            labelTitleSecond.text = "Но трое ваших друзей спаслись";
                            break;

                        default:
                            labelTitleSecond.text = "И остальные еще в опасности";
                            break;

                    }
                }

                isWin = suviv_win;

                if (isWin)
                {
                    sprBackground.sprite2D = sprBackSurvivalsWin;
                }
                else
                {
                    sprBackground.sprite2D = sprBackSurvivalsLose;
                }
                

            }


            if (isWin)
            {
                labelTitle.color        = titleColorWin;
                labelTitleSecond.color  = titleColorWin;

                AudioManager.Play(AudioList.RewardWin);
            }
            else
            {
                labelTitle.color        = titleColorLose;
                labelTitleSecond.color  = titleColorLose;

                AudioManager.Play(AudioList.RewardLose);
            }


            // A win calls RankUp twice, or once when isMinimalRank is set.
            if (isWin)
            {
                if (!StoragePlayerData.isMinimalRank)
                {
                    StoragePlayerDataOperations.RankUp(charId);
                }

                StoragePlayerDataOperations.RankUp(charId);
            }


            // First argument is 2 for a win and 1 for a loss; second is 0 for a Survivor role and
            // 1 for any other.
            if (Level.instance.characters[PlayerObject.ourPlayerObject].state.role == Role.Survivor)
            {
                if (isWin)
                {
                    StatisticRequest.Send(2, 0);
                }
                else
                {
                    StatisticRequest.Send(1, 0);
                }
            }
            else
            {
                if (isWin)
                {
                    StatisticRequest.Send(2, 1);
                }
                else
                {
                    StatisticRequest.Send(1, 1);
                }
            }


            // The counter label counts up from 0 to the final exp.
            rewardTV.from       = 0;
            rewardTV.to         = RewardsController.totalRewardExp;

            rewardTV.delay      = 0.4f;

            // Matches the tile stagger: with 3 tiles the duration is 0.4 × 2 + 1 = 1.8 s, ending
            // 0.5 s after the last tile's scale-in finishes; with no tiles a short 0.25 s count is
            // used.
            if (reiwardCount == 0)
            {
                rewardTV.duration   = 0.25f;
            }
            else
            {
                rewardTV.duration = 0.4f * (reiwardCount - 1) + 0.5f + 0.5f;
            }


            GalvaroTweensAnimator.PlayFormStart(rewardTV);



            ReactiveUI.SetActiveSafe(gameObject, true);


            GalvaroTweensAnimator.PlayFormStart(sprBackground.GetComponent<TweenScale>());
            GalvaroTweensAnimator.PlayFormStart(blackBackTA);

            var tw = btnClose.GetComponent<TweenScale>();
            // The close button scales in only after the counter finishes.
            tw.delay = rewardTV.delay + rewardTV.duration;
            GalvaroTweensAnimator.PlayFormStart(tw);

            // With zero or negative exp the button offers to continue rather than to claim a
            // reward.
            btnClose.transform.GetChild(0).GetComponent<UILabel>().text = RewardsController.totalRewardExp <= 0 ? "Далее" : "Забрать награду";
            CharactersStorage.Save();
        }
    }
}
