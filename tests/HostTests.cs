using System;
using System.IO;
using GameCore.Common;
using UnityEngine;
using Xunit;

// The start jobs through the host's scene, as a player would: taps, the back key, waits, and
// what the screen then shows.
public class HostTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "host-tests");
    GameServer.Server server;

    public HostTests()
    {
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        PlayerPrefs.Reload();
        // Nothing listens there unless a test starts the server stand-in.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:5091/");
    }

    public void Dispose()
    {
        if (server != null) server.Stop();
    }

    void StartServer(int version)
    {
        server = new GameServer.Server(5091, version);
        server.Start();
    }

    static string Text(string path) { return GameObject.Find("/UI Root/" + path).GetComponent<UILabel>().text; }

    static bool Shown(string path) { return GameObject.Find("/UI Root/" + path) != null; }

    static void Tap(string path) { Assert.True(Host.Tap("/UI Root/" + path), path + " is not on screen"); }

    [Fact]
    public void StartShowsTheMainMenuWithVersionGoldAndHearts()
    {
        Host.Start();

        Assert.Equal("v 1.00 (TEST)", Text("UIMainMenu/labelVersion"));
        Assert.Equal("50", Text("UIMainMenu/labelMoney"));
        Assert.Equal("5", Text("UIMainMenu/labelHeartEnergy"));
        Assert.False(Shown("UISettings"));
    }

    [Fact]
    public void ExitAsksAndYesQuits()
    {
        Host.Start();
        Tap("UIMainMenu/exitButton");
        Assert.Equal("ВЫХОД", Text("Dialogs/popupWindow/title"));
        Assert.Equal("Да", Text("Dialogs/popupWindow/btnSecond/Label"));

        Tap("Dialogs/popupWindow/btnSecond");

        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void BackKeyOpensTheExitDialogAndThenClosesIt()
    {
        Host.Start();
        Host.Wait(1f);
        Host.Key(KeyCode.Escape);
        Host.Wait(0.5f);
        Assert.Equal("ВЫХОД", Text("Dialogs/popupWindow/title"));

        Host.Key(KeyCode.Escape);
        Host.Wait(0.5f);

        Assert.False(Shown("Dialogs/popupWindow"));
        Assert.False(Application.isQuitting);
    }

    [Fact]
    public void LockedFriendsAndClanButtonsShowTooltips()
    {
        Host.Start();
        Tap("UIMainMenu/playWithFriends/Lock");
        Assert.Equal("Игра с друзьями будет доступна в следующих обновлениях", Text("TooltipManager/anchor/bubble_text"));

        Tap("UIMainMenu/joinClan/Lock");
        Assert.Equal("Кланы будут доступны в следующих обновлениях", Text("TooltipManager/anchor/bubble_text"));

        Host.Wait(2.5f);
        Assert.False(Shown("TooltipManager/anchor"));
    }

    [Fact]
    public void ResetSaveWritesTheSaveFile()
    {
        Host.Start();
        Tap("UIMainMenu/btnResetSaveFile");

        Assert.True(File.Exists(Path.Combine(dir, "Characters")));
        Assert.Equal("Файл сохранения сброшен", Text("TooltipManager/anchor/bubble_text"));
    }

    [Fact]
    public void SettingsToggleTheJoystickAndBackCloses()
    {
        Host.Start();
        Tap("UIMainMenu/settingsButton");
        Assert.Equal("X", Text("UISettings/btnControlJoyStick/Label"));

        Tap("UISettings/btnControlJoyStick");
        Assert.Equal(0, PlayerPrefs.GetInt("ControlType_Joystick", 1));

        Host.Wait(0.5f);
        Host.Key(KeyCode.Escape);
        Host.Wait(0.5f);
        Assert.False(Shown("UISettings"));
        Assert.True(Shown("UIMainMenu"));
    }

    [Fact]
    public void CharacterSelectionOpensForSurvivorsAndBackReturns()
    {
        Host.Start();
        Tap("UIMainMenu/playSurvivorButton");
        Assert.Equal(StateMachine.GameState.CharacterSelection, StateMachine.State);
        Assert.Contains("Алекс", Text("UICharacterSelection/labelTitleText"));

        Tap("UICharacterSelection/btnBack");

        Assert.Equal(StateMachine.GameState.MainMenu, StateMachine.State);
        Assert.True(Shown("UIMainMenu"));
    }

    [Fact]
    public void ShopOpensOnTheGoldFolder()
    {
        Host.Start();
        Tap("UIMainMenu/btnGoToShop");

        Assert.Equal(StateMachine.GameState.Shop, StateMachine.State);
        Assert.True(Shown("UIShopNew/objFrameGold"));
        Assert.False(Shown("UIShopNew/objFrameBoxes"));
    }

    [Fact]
    public void WithoutServerTheOverlayComesAndRetryHidesIt()
    {
        Host.Start();
        Host.Wait(20f);
        Assert.True(Shown("UIInternetConnectionError/objForm"));

        Tap("UIInternetConnectionError/objForm/btnRetry");

        Assert.False(Shown("UIInternetConnectionError/objForm"));
    }

    [Fact]
    public void HeartsRegenerateFromTheServerClock()
    {
        StartServer(0);
        PlayerPrefs.SetInt("StoragePlayerData_heartEnergy", 2);
        PlayerPrefs.SetInt("StoragePlayerData_timestamp", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3700);
        PlayerPrefs.Save();
        Host.Start();

        Host.Wait(30f);

        Assert.Equal(4, PlayerPrefs.GetInt("StoragePlayerData_heartEnergy"));
        Assert.False(Shown("UIInternetConnectionError/objForm"));
    }

    [Fact]
    public void ANewerServerVersionAsksToUpdate()
    {
        StartServer(101);
        Host.Start();

        Host.Wait(30f);

        Assert.Equal("Обновить", Text("Dialogs/popupWindow/btnMain/Label"));
    }
}
