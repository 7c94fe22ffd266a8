/*
 * Drives StateMachine through Host and checks which panels are active after each state change,
 * that the back key in the shop returns to the state it was opened from, and that
 * StatisticRequest.Send reaches a local GameServer.Server over HTTP.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameCore.Common;
using GameCore.UI.Lobby;
using GameCore.UI.Map;
using GameCore.UI.Shop;
using Net;
using UnityEngine;
using Xunit;

// StateMachine on the host's scene: the screens of each state, the back key, and a statistics
// event reaching the server stand-in.
public class StateMachineTests : IDisposable
{
    /// <summary>
    /// Set only by the statistics test, so Dispose stops a server only when that test started one.
    /// </summary>
    GameServer.Server server;

    public void Dispose()
    {
        if (server != null) server.Stop();
    }

    [Fact]
    public void StateShowsItsScreensAndHidesTheOthers()
    {
        Host.Start();
        var map = StateMachine.PanelPool.Get<UIMap>();
        var loading = UILoadingScreen.instance;
        // Shown first so the test can see that entering Game hides it.
        loading.Show();

        StateMachine.State = StateMachine.GameState.Game;
        Assert.True(map.gameObject.activeSelf);
        Assert.False(loading.gameObject.activeSelf);
        Assert.True(AdsController.inst.gameObject.activeSelf);

        StateMachine.State = StateMachine.GameState.Shop;
        Assert.False(map.gameObject.activeSelf);
        // Leaving Game for Shop records Game both as the shop's own return state and in
        // StateHistory.
        Assert.Equal(StateMachine.GameState.Game, UIShopNew.lastState);
        Assert.Equal(StateMachine.GameState.Game, StateHistory.GetLastState());
    }

    [Fact]
    public void BackKeyInTheShopGoesBackToTheScreenItWasOpenedFrom()
    {
        Host.Start();
        var map = StateMachine.PanelPool.Get<UIMap>();
        StateMachine.State = StateMachine.GameState.Game;
        UIShopNew.instance.Init();
        StateMachine.State = StateMachine.GameState.Shop;
        // The back key takes no press in its first quarter second.
        Host.Wait(0.5f);

        Host.Key(KeyCode.Escape);

        Assert.Equal(StateMachine.GameState.Game, StateMachine.State);
        Assert.True(map.gameObject.activeSelf);
        Assert.False(UIShopNew.instance.gameObject.activeSelf);
    }

    [Fact]
    public void StatisticEventReachesTheServer()
    {
        // Port 0 lets the OS pick a free port; the probe is stopped so the server can bind that
        // same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer.Server(port, 0);
        server.Start();
        NetSystem.inst.urlServer = "http://127.0.0.1:" + port + "/";

        StatisticRequest.Send(StatRequestType.LevelUp, 3);

        var clock = Stopwatch.StartNew();
        while (server.StatisticsCount == 0 && clock.Elapsed.TotalSeconds < 10) Thread.Sleep(20);
        Assert.Equal(1, server.StatisticsCount);
    }
}
