/*
 * Routes lobby, game and player actions through static calls: the Input methods hand an action to
 * LobbyLogic or GameLogic, while Output, Do and Act hand it to LobbyController or the current
 * Level. Each call passes its params array on untouched, so the receiver alone decides what an
 * action expects. The component also keeps a static reference to itself and on Awake makes sure
 * its GameObject carries HeartEnergyRegeneration and BackButtonAction.
 */
using GameCore.Common;
using GameCore.Common.Lobby;
using GameCore.Data;
using GameCore.Server.Game;
using GameCore.Server.Lobby;
using UnityEngine;

namespace GameCore.Common
{
    public class ActionManager : MonoBehaviour
    {
        /// <summary>
        /// Match-wide actions, sent through GameInput and GameOutput.
        /// </summary>
        public enum GameAction
        {
            Start,
            Spawn,
            Drop,
            DropDisappeared,
            End,
            Quit
        }

        /// <summary>
        /// Lobby actions, sent through LobbyInput and LobbyOutput.
        /// </summary>
        public enum LobbyAction
        {
            Join,
            Leave,
            Start,
            Update
        }

        /// <summary>
        /// Actions done by or to one map object, used by Do, Act and both Input overloads.
        /// </summary>
        public enum PlayerAction
        {
            Move,
            SetState,
            SetActivity,
            UseItem,
            UseAbility,
            SetAbilityAutocast,
            CollectDrop,
            DropItem,
            Damage,
            Hang,
            Scream,
            Heal,
            Free,
            Repair,
            Unlock,
            Death
        }

        static ActionManager manager;

        public int VersionCode;
        public string VersionPostfix;
        public bool isReleaseVersion;
        private bool is_awaked;

        private void Awake()
        {
            // Keeps the setup from running twice on the same component.
            if (is_awaked)
            {
                return;
            }
            is_awaked = true;
            manager = this;
            // AddMissingComponent adds each script only when absent, so each ends up once on this
            // object.
            NGUITools.AddMissingComponent<HeartEnergyRegeneration>(gameObject);
            NGUITools.AddMissingComponent<BackButtonAction>(gameObject);
        }

        public static ActionManager Instance
        {
            get
            {
                // Falls back to the GameObject named "StateMachine" when Awake has not yet stored
                // a reference; the result is null if that object or component is missing.
                if (manager == null)
                {
                    GameObject sMachine = GameObject.Find("StateMachine");
                    if (sMachine != null)
                    {
                        manager = sMachine.GetComponent<ActionManager>();
                    }
                }
                return manager;
            }
        }

        public static void LobbyInput(LobbyAction action, params object [] parameters)
        {
            LobbyLogic.Input(action, parameters);
        }

        public static void LobbyOutput(LobbyAction action, params object [] parameters)
        {
            LobbyController.Output(action, parameters);
        }

        public static void GameInput(GameAction action, params object [] parameters)
        {
            GameLogic.Input(action, parameters);
        }

        public static void GameOutput(GameAction action, params object [] parameters)
        {
            // Needs Level.instance to be set; Do and Act below share this requirement.
            Level.instance.Output(action, parameters);
        }

        public static void Do(IMapObject target, PlayerAction action, params object [] parameters)
        {
            Level.instance.Do(target, action, parameters);
        }

        /// <summary>
        /// Unlike Do, passes both the acting object and its target.
        /// </summary>
        public static void Act(IMapObject actor, IMapObject target, PlayerAction action, params object [] parameters)
        {
            Level.instance.Act(actor, target, action, parameters);
        }

        public static void Input(PlayerObject player, IMapObject target, PlayerAction action, params object [] parameters)
        {
            GameLogic.Input(player, target, action, parameters);
        }

        public static void Input(PlayerObject player, PlayerAction action, params object [] parameters)
        {
            GameLogic.Input(player, action, parameters);
        }
    }
}
