using System;
using System.Collections;
using System.Linq;
using GameCore.Net;
using GameCore.Server.Game;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using GameCore.UI.Lobby;
using GameCore.UI.MainMenu;
using GameCore.UI.Map;
using GameCore.UI.Shop;
using UnityEngine;

namespace GameCore.Common
{
    /// <summary>
    /// The game's start and router, on the "/StateMachine" object: registers the screens under
    /// "/UI Root", shows the screens of the current state, and starts and ends a match on the map.
    /// </summary>
    public class StateMachine : MonoBehaviour
    {
        public enum GameState
        {
            MainMenu,
            CharacterSelection,
            Lobby,
            Game,
            Shop,
            Settings
        }

        public static StateMachine Instance { get; private set; }

        public static PanelPool PanelPool { get; private set; }

        /// <summary>
        /// The map root ("/Map"), active only while a match runs.
        /// </summary>
        public GameObject map;

        private static GameState state;

        /// <summary>
        /// Setting a state records it in StateHistory and shows exactly its screens, plus the
        /// panels that PanelPool never hides.
        /// </summary>
        public static GameState State
        {
            get { return state; }
            set
            {
                // The shop returns to the state it was opened from.
                if (value == GameState.Shop && state != GameState.Shop)
                {
                    UIShopNew.lastState = state;
                }
                state = value;
                StateHistory.UpdateState(value);
                PanelPool.Activate(GetScreens(value).Concat(PanelPool.not_deactivate).ToArray());
            }
        }

        static Type[] GetScreens(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.CharacterSelection:
                    return new Type[] { typeof(UICharacterSelection) };
                case GameState.Lobby:
                    return new Type[] { ActionManager.Instance.isReleaseVersion ? typeof(UILobby) : typeof(UILobbyAITest) };
                case GameState.Game:
                    return new Type[] { typeof(UIMap) };
                case GameState.Shop:
                    return new Type[] { typeof(UIShopNew) };
                case GameState.Settings:
                    return new Type[] { typeof(UIMainMenu), typeof(UISettings) };
                default:
                    return new Type[] { typeof(UIMainMenu) };
            }
        }

        /// <summary>
        /// The back key, once no ad, tooltip, dialog or level-up is open: closes the log list (over
        /// the settings) like its back button, else goes to the handler of the screen on show. In a
        /// match it does nothing; the exit button leaves the match.
        /// </summary>
        public static void BackButtonAction()
        {
            var logList = GameCore.UI.UILogList.instance;
            if (logList != null && logList.gameObject.activeSelf)
            {
                logList.gameObject.SetActive(false);
                return;
            }
            switch (State)
            {
                case GameState.MainMenu:
                    UIMainMenu.ShowQuiteDialog();
                    break;
                case GameState.CharacterSelection:
                    UICharacterSelection.BackButtonAction();
                    break;
                case GameState.Lobby:
                    // Like the lobby's back button, which only test builds show.
                    if (!ActionManager.Instance.isReleaseVersion)
                    {
                        UICharacterSelection.instance.InitScreen();
                    }
                    break;
                case GameState.Shop:
                    UIShopNew.BackButtonAction();
                    break;
                case GameState.Settings:
                    UISettings.BackButtonAction();
                    break;
            }
        }

        /// <summary>
        /// Runs before the screens wake: they are found through the pool.
        /// </summary>
        void Awake()
        {
            Instance = this;
            PanelPool = NGUITools.AddMissingComponent<PanelPool>(gameObject);
            PanelPool.RegisterAll(GameObject.Find("/UI Root"));
        }

        void Start()
        {
            Prime31.IAPModule_v02.purchaseSucceeded = UIShopNew_Gold.PurchaseSuccess;
            StartCoroutine(LoadGoldPacks());
            State = GameState.MainMenu;
        }

        /// <summary>
        /// The gold packs on sale, asked of the server once at start, then their prices in the store.
        /// </summary>
        IEnumerator LoadGoldPacks()
        {
            JSONWWW www = new JSONWWW(global::Net.NetSystem.inst.urlServer + "api/main/getGoldPacks");
            while (www.processing)
            {
                yield return null;
            }
            MiniJSON.JSONObject response = www.GetResponse();
            if (response == null)
            {
                yield break;
            }
            foreach (MiniJSON.JSONObject pack in response.GetArray("packs"))
            {
                UIShopNew_Gold.listOfProducts.Add(new UIShopNew_Gold.ProductDataShop(pack));
            }
            PurchaseDataCollector.CollectDataStatic();
        }

        /// <summary>
        /// Starts the match for LobbyController.currentUser. Level.StartLevel then sets the Game
        /// state.
        /// </summary>
        public void InitGame()
        {
            UILoadingScreen.instance.Show();
            StartCoroutine(StartMatch());
        }

        IEnumerator StartMatch()
        {
            map.SetActive(true);
            // One frame, so that the spawn points and object controllers run Start first.
            yield return null;

            GameLogic.Init(Level.instance.levelData);
            ActionManager.LobbyInput(ActionManager.LobbyAction.Start);
        }

        /// <summary>
        /// Called by Level.EndLevel once the match is reset: hides the map and, unless a screen was
        /// already opened, goes back to the main menu (the rewards panel stays on top of it).
        /// </summary>
        public void DestroyGame()
        {
            map.SetActive(false);
            if (State == GameState.Game)
            {
                State = GameState.MainMenu;
            }
        }
    }
}
