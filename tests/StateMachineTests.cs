using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GameCore.Common;
using GameCore.Data;
using GameCore.UI;
using GameCore.UI.Common;
using GameCore.UI.LevelUp;
using GameCore.UI.Lobby;
using GameCore.UI.Map;
using GameCore.UI.Rewards;
using GameCore.UI.Shop;
using Net;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StateMachineTests : IDisposable
{
    GameObject uiRoot;
    GameServer.Server server;

    public StateMachineTests()
    {
        EngineHost.Reset();
        CharactersStorage.Local = null;
        uiRoot = new GameObject("UI Root");
    }

    public void Dispose()
    {
        if (server != null) server.Stop();
        EngineHost.Reset();
    }

    // A screen as a designed scene holds it: its object fields each get a child object.
    static T Add<T>(GameObject parent, string name, bool active = false) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        var c = go.AddComponent<T>();
        Fill(c, 2);
        go.SetActive(active);
        return c;
    }

    static void Fill(Component c, int depth)
    {
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(c) is UnityEngine.Object o && o) continue;
            if (f.FieldType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || depth == 0)) continue;
            var go = new GameObject(f.Name);
            go.transform.SetParent(c.transform, false);
            if (f.FieldType == typeof(GameObject)) { f.SetValue(c, go); continue; }
            var child = f.FieldType == typeof(Transform) ? go.transform : go.AddComponent(f.FieldType);
            Fill(child, depth - 1);
            f.SetValue(c, child);
        }
    }

    // The screens every state switch needs, then the game's start.
    UIMap StartGame(Action addMore = null)
    {
        var map = Add<UIMap>(uiRoot, "Map");
        Add<UILoadingScreen>(uiRoot, "Loading");
        Add<UILevelUp>(uiRoot, "LevelUp");
        Add<UIRewards>(uiRoot, "Rewards");
        Add<AdsController>(uiRoot, "Ads");
        if (addMore != null) addMore();
        Add<StateMachine>(null, "StateMachine", true);
        EngineHost.Step(0.02f);
        return map;
    }

    string StartServer(int version)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer.Server(port, version);
        server.Start();
        return NetSystem.inst.urlServer = "http://127.0.0.1:" + port + "/";
    }

    // Runs frames until the condition holds, waiting for real requests; at most 10 s.
    static void RunUntil(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineHost.Step(0.1f);
            Thread.Sleep(20);
        }
    }

    [Fact]
    public void StateShowsItsScreensAndHidesTheOthers()
    {
        var map = StartGame();
        var loading = UILoadingScreen.instance;
        loading.Show();

        StateMachine.State = StateMachine.GameState.Game;
        Assert.True(map.gameObject.activeSelf);
        Assert.False(loading.gameObject.activeSelf);
        Assert.True(AdsController.inst.gameObject.activeSelf);

        StateMachine.State = StateMachine.GameState.Shop;
        Assert.False(map.gameObject.activeSelf);
        Assert.Equal(StateMachine.GameState.Game, UIShopNew.lastState);
        Assert.Equal(StateMachine.GameState.Game, StateHistory.GetLastState());
    }

    [Fact]
    public void BackKeyInTheShopGoesBackToTheScreenItWasOpenedFrom()
    {
        UIShopNew shop = null;
        var map = StartGame(() =>
        {
            shop = Add<UIShopNew>(uiRoot, "Shop");
            var boxes = shop.gameObject.AddComponent<UIShopNew_Boxes>();
            Fill(boxes, 2);
            boxes.panelDialog.SetActive(false);
            foreach (var folder in new[] { shop.folderBoxes, shop.folderItems, shop.folderSkills, shop.folderHearts, shop.folderGold })
                folder.gameObject.AddComponent<Galvaro.Tools.GalvaroSimpleButton>();
            Add<TooltipManager>(uiRoot, "Tooltip", true).anchor.gameObject.SetActive(false);
        });
        GameObject.Find("/StateMachine").AddComponent<ActionManager>();
        StateMachine.State = StateMachine.GameState.Game;
        StateMachine.State = StateMachine.GameState.Shop;
        UIShopNew_Folders.activeFolder = shop.folderBoxes;

        Input.PressKey(KeyCode.Escape);
        EngineHost.Step(0.5f);

        Assert.Equal(StateMachine.GameState.Game, StateMachine.State);
        Assert.True(map.gameObject.activeSelf);
        Assert.False(shop.gameObject.activeSelf);
    }

    [Fact]
    public void StatisticEventReachesTheServer()
    {
        StartServer(0);

        StatisticRequest.Send(StatRequestType.LevelUp, 3);

        RunUntil(() => server.StatisticsCount == 1);
        Assert.Equal(1, server.StatisticsCount);
    }

    [Fact]
    public void HeartsRegenerateFromTheServersClock()
    {
        StartServer(0);
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        StoragePlayerData.inst.heartEnergy = 1;
        PlayerPrefs.SetInt("StoragePlayerData_timestamp", (int)(now - 2 * StoragePlayerData.secondsToRegenerateHeartEnergy - 100));

        new GameObject("Regeneration").AddComponent<HeartEnergyRegeneration>();
        RunUntil(() => HeartEnergyRegeneration.lastTimeStamp >= now);

        Assert.Equal(3, StoragePlayerData.inst.heartEnergy);
        Assert.InRange(HeartEnergyRegeneration.lastTimeStamp, now, now + 10);
    }

    [Fact]
    public void NewerServerVersionAsksToUpdate()
    {
        StartServer(1300);
        StartGame(() =>
        {
            var dialogs = Add<UIDialogs>(uiRoot, "Dialogs", true);
            Fill(dialogs.gameObject.AddComponent<UIDialogs_Standart>(), 2);
            foreach (var button in new[] { UIDialogs_Standart.inst.btnMain, UIDialogs_Standart.inst.btnSecond })
                new GameObject("Label").AddComponent<UILabel>().transform.SetParent(button.transform, false);
        });
        var actions = GameObject.Find("/StateMachine").AddComponent<ActionManager>();
        actions.VersionCode = 1207;

        Add<UIInternetConnectionError>(uiRoot, "ConnectionError", true);
        RunUntil(() => UIDialogs_Standart.inst.title.text == "Вышла новая версия игры");

        Assert.Equal("Вышла новая версия игры", UIDialogs_Standart.inst.title.text);
        Assert.False(UIDialogs_Standart.isDeactivateOnPress);
        UIDialogs_Standart.inst.Hide();
    }
}
