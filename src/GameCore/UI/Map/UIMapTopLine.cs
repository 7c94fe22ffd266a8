/*
 * Drives the top strip of the map UI: character status cards, the generator counter with its
 * exits-opened message, a timed state line and a queue of short info messages. Init clears the old
 * state, adds cards for the level's characters, shows the current generator count and subscribes
 * to later changes. Every subscription is collected in tails, so Reset can drop them all at once.
 * Update counts down the state line and plays the queued info messages one at a time with a fade
 * in and out. While the state line is visible, the info line is hidden and its queue is discarded.
 */
using Galvaro.Tools;
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common.Game;
using GameCore.Common.Game.Objects;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.UI.Prefab;
using GameCore.UI.Common;
using GameCore.UI.Map.Minimap;
using GameCore.Common.AudioSystem;
using static GameCore.Common.StateMachine;

namespace GameCore.UI.Map
{
    public class UIMapTopLine : MonoBehaviour {
        /// <summary>
        /// Looked up through PanelPool on every access rather than cached.
        /// </summary>
        public static UIMapTopLine inst {
            get {
                return PanelPool.Get<UIMap>().GetComponent<UIMapTopLine>();
            }
        }

        /// <summary>
        /// Horizontal spacing between status cards; the n-th card added sits at x = 180 * n.
        /// </summary>
        const float divPos = 180f;
        
        public GameObject anchor;

        public UILabel generatorCounter;
        public GameObject exitsOpenedMessage;

        public UILabel labelStateLine;

        public UILabel labelInfoLine;

        public GalvaroSimpleButton btnFinishForce;

        Dictionary<CharController, UIMapCharacterStatus> dictOfCharacters = new Dictionary<CharController, UIMapCharacterStatus>();

        ConnectionCollector tails = new ConnectionCollector();
        
        void Awake()
        {
            // Force-repairs every generator with value 1. It loops over a copy of the keys, so the
            // loop is unaffected if the dictionary changes during a repair.
            EventDelegate.Add(btnFinishForce.onClick, delegate
            {
                foreach (var it in new List<SpawnPoint>(GeneratorController.generators.Keys)) {
                    GeneratorController.generators[it].ForceRepair(1);
                }
            });
        }

        public void Init()
        {
            Reset();

            // Takes the last four entries of Level.listOfChars; the list needs at least four,
            // because fewer gives a negative index. AddSurvivor skips any of them that are not
            // survivors.
            for (int i = Level.listOfChars.Count - 4; i < Level.listOfChars.Count; i++)
            {
                AddSurvivor(Level.listOfChars[i]);
            }
            // The maniac card, taken from the first list entry, is added only outside release
            // builds.
            if (!GameCore.Common.ActionManager.Instance.isReleaseVersion)
                AddManiac(Level.listOfChars[0]);

            // Shows the starting count before subscribing, which also seeds _last so
            // ChangeGeneratorsCount can compare the first update.
            SetGeneratorsCount(GameLogic.generatorsLeft.value);

            GameLogic.generatorsLeft.ListenUpdates(ChangeGeneratorsCount).AddTo(tails);
            
            UIMinimap.instance.Init(Level.instance.characterController.playerObject);
        }
        
        public void Reset()
        {
            // Clearing the map first makes any callback that is still pending return early, since
            // each callback checks membership before touching a card.
            dictOfCharacters.Clear();

            foreach (Transform ch in anchor.transform)
            {
                Destroy(ch.gameObject);
            }

            SetStatus(string.Empty);
            
            tails.Dispose();

            UIMinimap.instance.Reset();
        }

        /// <summary>
        /// Places the card at the next slot by current card count. Adding the same character twice
        /// throws on Dictionary.Add.
        /// </summary>
        public void AddSurvivor(CharController survivor){
            if (survivor.state.role != Data.Role.Survivor) {
                return;
            }
            var item = NGUITools.AddChild(anchor, PrefabCollection.GetPrefab<UIMapCharacterStatus>()).GetComponent<UIMapCharacterStatus>();
            item.Init(survivor);
            item.transform.localPosition = Vector3.right * divPos * dictOfCharacters.Count;
            dictOfCharacters.Add(survivor, item);

            survivor.state.state.Bind(delegate (PlayerState val) {
                if (!dictOfCharacters.ContainsKey(survivor)) {
                    return;
                }
                dictOfCharacters[survivor].SwitchState(val);
            }).AddTo(tails);
            
            survivor.playerObject.deathStream.Listen(delegate (float val) {
                if (!dictOfCharacters.ContainsKey(survivor)) {
                    return;
                }
                dictOfCharacters[survivor].UpdateProgress(val);
            }).AddTo(tails);
        }

        /// <summary>
        /// Same flow as AddSurvivor, but only for the maniac role; it shares the slot counter, so
        /// the card lands after the survivors.
        /// </summary>
        public void AddManiac(CharController maniac){
            if (maniac.state.role != Data.Role.Maniac) {
                return;
            }
            var item = NGUITools.AddChild(anchor, PrefabCollection.GetPrefab<UIMapCharacterStatus>()).GetComponent<UIMapCharacterStatus>();
            item.Init(maniac);
            item.transform.localPosition = Vector3.right * divPos * dictOfCharacters.Count;
            dictOfCharacters.Add(maniac, item);

            maniac.state.state.Bind(delegate (PlayerState val) {
                if (!dictOfCharacters.ContainsKey(maniac)) {
                    return;
                }
                dictOfCharacters[maniac].SwitchState(val);
            }).AddTo(tails);
            
            maniac.playerObject.deathStream.Listen(delegate (float val) {
                if (!dictOfCharacters.ContainsKey(maniac)) {
                    return;
                }
                dictOfCharacters[maniac].UpdateProgress(val);
            }).AddTo(tails);
        }

        int _last;
        /// <summary>
        /// A count of zero or less shows a green "0" and swaps the counter for the exits-opened
        /// message.
        /// </summary>
        public void SetGeneratorsCount(int value)
        {
            _last = value;

            if (value <= 0) {
                generatorCounter.text = "[00FF00]0";
            } else {
                generatorCounter.text = value.ToString();
            }
            ReactiveUI.SetActiveSafe(generatorCounter.transform.parent.gameObject, value > 0);
            ReactiveUI.SetActiveSafe(exitsOpenedMessage, value <= 0);
        }

        /// <summary>
        /// Compares against the last shown count: a drop (e.g. 5 to 4) announces a repair with a
        /// sound, and a rise announces a broken generator. Announcements happen only after the
        /// level is inited; the display updates in every case.
        /// </summary>
        public void ChangeGeneratorsCount(int value)
        {
            if (Level.instance.inited)
            {
                if (value < _last)
                {
                    UIDialogs.listOfMessages.Add("[A9F688FF]Генератор починен");
                    GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.GoodEvent);
                }
                else if (value > _last)
                {
                    UIDialogs.listOfMessages.Add("[F43D3DFF]Маньяк сломал один из генераторов");
                }
            }
            SetGeneratorsCount(value);
        }

        float _time;
        /// <summary>
        /// Non-empty text fades the state line in, and empty text fades it out. A time of 0 leaves
        /// it up until it is cleared; a positive time makes Update clear it once the time runs out.
        /// </summary>
        public void SetStatus(string text, float time = 0f)
        {
            if (!string.IsNullOrEmpty(text))
            {
                labelStateLine.text = text;

                labelStateLine.GetComponent<TweenAlpha>().PlayForward();
            }
            else
            {
                labelStateLine.GetComponent<TweenAlpha>().PlayReverse();
            }

            _time = time;
        }

        float _timeInfo;
        /// <summary>
        /// Empty text cuts the current message short by zeroing its timer; otherwise the message is
        /// queued with its duration.
        /// </summary>
        public void SetInfo(string text, float time = 3f)
        {
            if (string.IsNullOrEmpty(text))
            {
                _timeInfo = 0f;
            }
            else
            {
                listOfInfo.Add(new InfoTextClass(text, time));
            }
        }

        InfoTextClass currentInfo;
        List<InfoTextClass> listOfInfo = new List<InfoTextClass>();
        public class InfoTextClass
        {
            public string text;
            public float timer;
            public bool isInProcess;
            public float timerFade = 0.25f;

            public InfoTextClass(string txt, float tmr)
            {
                text = txt;
                timer = tmr;
            }

            /// <summary>
            /// currentTimer counts down from timer, with fades of timerFade seconds at each end;
            /// with timer 3, currentTimer 2.9 gives 0.1 / 0.25 = 0.4, 1.5 gives 1, and 0.1 gives
            /// 0.4.
            /// </summary>
            public float calculateAlpha(float currentTimer)
            {
                if (currentTimer <= 0f)
                    return 0f;

                if (currentTimer < timerFade)
                    return currentTimer / timerFade;

                float val = timer - currentTimer;
                if (val < timerFade)
                    return val / timerFade;

                return 1f;                
            }
        }


        void Update()
        {
            if (_time > 0f)
            {
                _time -= Time.deltaTime;

                if (_time <= 0f)
                {
                    SetStatus(string.Empty, 0f);
                } 

            }

            // Runs every frame, so the timer stays at zero or below while idle.
            _timeInfo -= Time.deltaTime;

            // On expiry a finished message is removed on one frame and the next queued one starts
            // on the following frame.
            if (_timeInfo <= 0f)
            {
                labelInfoLine.alpha = 0f;

                if (currentInfo == null)
                {
                    if (listOfInfo.Count > 0)
                    {
                        currentInfo = listOfInfo[0];

                        _timeInfo = currentInfo.timer;
                        labelInfoLine.text = currentInfo.text;
                    }
                }
                else
                {
                    if (listOfInfo.Contains(currentInfo))
                        listOfInfo.Remove(currentInfo);

                    currentInfo = null;
                }
            }
            else
            {
                // listOfInfo[0] is the message on screen; when others are waiting, its remaining
                // time is cut to its fade length so it fades out at once.
                if (listOfInfo.Count > 1 && _timeInfo > listOfInfo[0].timerFade)
                {
                    _timeInfo = listOfInfo[0].timerFade;
                }

                labelInfoLine.alpha = listOfInfo[0].calculateAlpha(_timeInfo);
            }

            // The info line shows only while the state line is nearly transparent; a visible state
            // line drops every queued info message.
            ReactiveUI.SetActiveSafe(labelInfoLine.gameObject, labelStateLine.alpha < 0.05f);

            if (labelStateLine.alpha > 0.05f)
            {
                currentInfo = null;
                listOfInfo.Clear();
                _timeInfo = 0f;
            }
        }

        
    }
}
