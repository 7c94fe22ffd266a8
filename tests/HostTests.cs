using System;
using System.IO;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using UnityEngine;
using Xunit;

// The start jobs through the host's scene, as a player would: taps, the back key, waits, and
// what the screen then shows.
public class HostTests : IDisposable
{
    /// <summary>
    /// Deleted and recreated for every test, so no save from one test reaches the next.
    /// ResetSaveWritesTheSaveFile looks for its "Characters" file here.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "host-tests");
    GameServer.Server server;

    public HostTests()
    {
        // The folder is emptied and the variable set before PlayerPrefs.Reload, so the reload
        // happens after this test's empty folder is in place.
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        PlayerPrefs.Reload();
        // Nothing listens there unless a test starts the server stand-in.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:5091/");
    }

    public void Dispose()
    {
        // server is set only by StartServer, so tests that never start it have nothing to stop.
        if (server != null) server.Stop();
    }

    void StartServer(int version)
    {
        // Listens on the same port the constructor put into GAME_SERVER_URL. The version is what
        // the server reports: most tests pass 0, and ANewerServerVersionAsksToUpdate passes 101 to
        // get the update dialog.
        server = new GameServer.Server(5091, version);
        server.Start();
    }

    // Runs the game until done, or 10 s of real time: the server's answers come in real time.
    static void WaitFor(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10) Host.Wait(0.5f);
    }

    /// <summary>
    /// A missing path makes Host.Find give null, and GetComponent then throws. Call Shown first
    /// when the object may be absent, as the update-dialog test does.
    /// </summary>
    static string Text(string path) { return Host.Find("/UI Root/" + path).GetComponent<UILabel>().text; }

    static bool Shown(string path) { return Host.Find("/UI Root/" + path) != null; }

    static void Tap(string path) { Assert.True(Host.Tap("/UI Root/" + path), path + " is not on screen"); }

    /// <summary>
    /// A target that has a '/' is a path under /UI Root. Any other target is passed as it stands,
    /// such as the offset "-50 0" used on the sliders.
    /// </summary>
    static void Drag(string path, string to) { Assert.True(Host.Drag("/UI Root/" + path, to.Contains("/") ? "/UI Root/" + to : to)); }

    [Fact]
    public void StartShowsTheMainMenuWithVersionGoldAndHearts()
    {
        Host.Start();

        // 50 gold and 5 hearts are what a new save starts with, since the data folder is empty.
        Assert.Equal("v 1.00 (TEST)", Text("UIMainMenu/labelVersion"));
        Assert.Equal("50", Text("UIMainMenu/labelMoney"));
        Assert.Equal("5", Text("UIMainMenu/labelHeartEnergy"));
        Assert.False(Shown("UISettings"));
        // The menu's music at its manifest volume (60) times the squared setting (0.75).
        Host.Wait(4f);
        // 0.6 × 0.75 × 0.75 = 0.3375. The 2 compares it to two decimal places.
        Assert.Equal(0.6f * 0.75f * 0.75f, Host.Find("/StateMachine/background").GetComponent<AudioSource>().volume, 2);
    }

    [Fact]
    public void ExitAsksAndYesQuits()
    {
        Host.Start();
        Tap("UIMainMenu/exitButton");
        Assert.Equal("ВЫХОД", Text("Dialogs/popupWindow/title"));
        Assert.Equal("Да", Text("Dialogs/popupWindow/btnSecond/Label"));

        // btnSecond is the "Да" (yes) button checked above, so this confirms the exit.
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

        // A second back key closes the open dialog instead of quitting, as both Asserts below
        // check.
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

        // The tooltip is gone within 2.5 s of game time.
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
        // The default 1 passed here means a 0 can only come from the tap having written the
        // setting.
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
        // No server listens on the port, so after 20 s the connection-error form must be up.
        Host.Wait(20f);
        Assert.True(Shown("UIInternetConnectionError/objForm"));

        Tap("UIInternetConnectionError/objForm/btnRetry");

        Assert.False(Shown("UIInternetConnectionError/objForm"));
    }

    [Fact]
    public void HeartsRegenerateFromTheServerClock()
    {
        StartServer(0);
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Two hearts, last stamped 3700 s ago. Once the server's clock arrives, the game should
        // count that time and raise the hearts to 4.
        PlayerPrefs.SetInt("StoragePlayerData_heartEnergy", 2);
        PlayerPrefs.SetInt("StoragePlayerData_timestamp", (int)now - 3700);
        PlayerPrefs.Save();
        Host.Start();

        WaitFor(() => PlayerPrefs.GetInt("StoragePlayerData_heartEnergy") == 4);

        Assert.Equal(4, PlayerPrefs.GetInt("StoragePlayerData_heartEnergy"));
        // The stored timestamp must be the server's current time, give or take 10 s.
        Assert.InRange(HeartEnergyRegeneration.lastTimeStamp, now, now + 10);
        Assert.False(Shown("UIInternetConnectionError/objForm"));
    }

    [Fact]
    public void ANewerServerVersionAsksToUpdate()
    {
        StartServer(101);
        Host.Start();

        // Shown comes before Text because Text would throw while the dialog is not there.
        WaitFor(() => Shown("Dialogs/popupWindow/btnMain/Label") && Text("Dialogs/popupWindow/btnMain/Label") == "Обновить");

        Assert.Equal("Обновить", Text("Dialogs/popupWindow/btnMain/Label"));
        // The update dialog must stay up when its button is pressed.
        Assert.False(UIDialogs_Standart.isDeactivateOnPress);
    }

    [Fact]
    public void SettingsSlidersAdminButtonsAndSwitchesWorkAndTheNextRunKeepsTheGold()
    {
        Host.Start();
        Tap("UIMainMenu/settingsButton");
        Drag("UISettings/sliderMusicBackground", "-50 0");
        // closeSaveButton keeps the new music level, which the Assert below expects at 0.25.
        Tap("UISettings/closeSaveButton");
        Host.Wait(0.5f);
        Tap("UIMainMenu/settingsButton");
        Drag("UISettings/sliderMusicEffects", "-50 0");
        // closeButton drops the effects slider change, so the sound volume stays at its 0.75.
        Tap("UISettings/closeButton");
        Assert.Equal(0.25f, AudioManager.BackgroundVolume, 3);
        Assert.Equal(0.75f, AudioManager.SoundsVolume, 3);
        Host.Wait(0.5f);
        Tap("UIMainMenu/settingsButton");
        Tap("UISettings/btnAddHeartEnergy");
        // The admin buttons set the hearts to 10 and then to 0.
        Assert.Equal("10", Text("UIMainMenu/labelHeartEnergy"));
        Tap("UISettings/btnRemoveHeartEnergy");
        Assert.Equal("0", Text("UIMainMenu/labelHeartEnergy"));
        Tap("UISettings/btnControlBots");
        Tap("UISettings/btnControlPlayerAI");
        // Each toggle flips its setting: bots goes off and player AI goes on.
        Assert.False(SettingsController.instance.bots);
        Assert.True(SettingsController.instance.playerAI);
        Tap("UISettings/btnLogs");
        Host.Key(KeyCode.Escape);
        Assert.False(Shown("UILogList"));
        Tap("UISettings/btnAddGold");
        // A second Host.Start plays the next run: the 1000 gold just added, plus the starting 50,
        // must have been saved (1050).
        Host.Start();
        Assert.Equal("1050", Text("UIMainMenu/labelMoney"));
    }

    [Fact]
    public void ManiacsAreListedAndSelectedAndStartNeedsAHeart()
    {
        Host.Start();
        Tap("UIMainMenu/playManiacButton");
        Assert.Equal("Мясник", Text("UICharacterSelection/Frames/wgtFrameSelection/labelName"));
        Assert.False(Shown("UICharacterSelection/btnItemsTab"));
        Tap("UICharacterSelection/Frames/wgtFrameSelection#1");
        Assert.Equal("[8d8d8b]Доктор", Text("UICharacterSelection/labelTitleText"));
        Assert.Equal("[EXP 0/500]", Text("UICharacterSelection/expValue"));
        Assert.Equal("1", Text("UICharacterSelection/ratingManiac/rank"));
        Tap("UICharacterSelection/Frames/wgtFrameSelection#5");
        Assert.Equal("Персонаж вам пока недоступен", Text("TooltipManager/anchor/bubble_text"));
        // Hearts are set to 0 directly so that starting the game brings up the "Нет жизней" (no
        // lives) dialog.
        StoragePlayerData.inst.heartEnergy = 0;
        Tap("UICharacterSelection/btnStartGame");
        Host.Wait(0.5f);
        Assert.Equal("Нет жизней", Text("Dialogs/popupWindow/title"));
        // The dialog text must have its value in place before the full stop.
        Assert.DoesNotContain("жизни: .", Text("Dialogs/popupWindow/text"));
        // The main button of that dialog opens the shop on the hearts folder.
        Tap("Dialogs/popupWindow/btnMain");
        Assert.True(Shown("UIShopNew/objFrameHearts"));
        Host.Wait(0.5f);
        // Back from the shop to character selection, where one heart is now enough to reach the
        // lobby.
        Host.Key(KeyCode.Escape);
        StoragePlayerData.inst.heartEnergy = 1;
        Tap("UICharacterSelection/btnStartGame");
        Assert.Equal(StateMachine.GameState.Lobby, StateMachine.State);
    }

    [Fact]
    public void SkillsAreUpgradedAndItemsDescribedAndBothDraggedIntoSlots()
    {
        const string skill = "UICharacterSelection/Skills/anchorSkillTree/0/Skill2/SkillFramePrefab/Ico";
        const string inv = "UICharacterSelection/Inventory/", ico = "/objPrefabItemElement/Ico";
        Host.Start();
        // Added before the selection screen opens, so the item sits in inventory element 0.
        StoragePlayerDataOperations.AddInventoryItem("FirstAid1", 1f);
        Tap("UIMainMenu/playSurvivorButton");
        // Holding for 0.5 s brings up the item's description. Release ends the hold before the
        // drags.
        Assert.True(Host.Hold("/UI Root/" + inv + "InventoryElement_0" + ico, 0.5f));
        Assert.Equal(CharactersStorage.Items["FirstAid1"].title, Text("TooltipManager/itemDescriptionWidget/labelItemName"));
        Host.Release();
        Drag(inv + "InventoryElement_0" + ico, inv + "ItemAnchor_1");
        Assert.Equal("FirstAid1", StoragePlayerDataOperations.GetItemAnchor(0, 1));
        // Dragged back out of the anchor into inventory slot 5.
        Drag(inv + "ItemAnchor_1" + ico, inv + "InventoryElement_5");
        Assert.Equal("FirstAid1", StoragePlayerDataOperations.GetInventoryItem_Id(5));

        Tap("UICharacterSelection/btnSkillsTab/btnSkills");
        Tap(skill);
        Tap("UICharacterSelection/Skills/btnSkillUpgrade");
        Host.Wait(0.5f);
        // The panel's button confirms the upgrade, which takes skill 2 from level 0 to 1.
        Tap("UICharacterSelection/panel/btnUpgrade");
        Assert.Equal(1, StoragePlayerDataOperations.GetSkillLevel(0, 2));
        Drag(skill, "UICharacterSelection/Skills/SkillAnchor_0");
        Assert.Equal(2, StoragePlayerDataOperations.GetSkillAnchor(0, 0));
        // The main slot is locked below level 5, so this drop only shows the tooltip.
        Drag(skill, "UICharacterSelection/Skills/mainSkillAnchor");
        Assert.Equal("Ячейка откроется на 5 уровне", Text("TooltipManager/anchor/bubble_text"));
    }

    [Fact]
    public void GoldBuysHeartsItemsAndLevelsAndTooLittleIsRefused()
    {
        Host.Start();
        Tap("UIMainMenu/btnGoToShop");
        Tap("UIShopNew/folderHearts");
        Tap("UIShopNew/objFrameHearts/btnBuyOne");
        // One heart bought with the starting gold (5 → 6). Five cost more than is left, so the
        // dialog refuses and the hearts stay at 6.
        Assert.Equal("6", Text("UIShopNew/labelHeartEnergy"));
        Tap("UIShopNew/objFrameHearts/btnBuyFive");
        Assert.Equal("Недостаточно золота", Text("Dialogs/popupWindow/title"));
        Assert.Equal(6, StoragePlayerData.inst.heartEnergy);
        Tap("UIShopNew/folderItems");
        Tap("UIShopNew/objFrameItems/listContainer/prefab#4/btnBuy");
        // Gold is set after the buy dialog opens and before Accept, so Accept works with 130. The
        // item and the level bought below leave exactly 0.
        StoragePlayerData.inst.gold = 130;
        Tap("UIShopNew/objFrameItems/panelDialog/btnAccept");
        Assert.Equal("ToolBox2", StoragePlayerDataOperations.GetInventoryItem_Id(0));
        Tap("UIShopNew/folderSkills");
        Tap("UIShopNew/objFrameSkills/scrollAnchor/objSkillPrefab#1/btnBuy");
        Assert.Equal("2", Text("UILevelUp/characterSurvival/level/labelLevelNum"));
        Assert.Equal(0, StoragePlayerData.inst.gold);
    }

    [Fact]
    public void BoxesRewardAfterTheAdThenCoolDownAndBackClosesTheirDialog()
    {
        StartServer(0);
        Host.Start();
        // Waits for the server's timestamp before the boxes are used.
        WaitFor(() => HeartEnergyRegeneration.GetLastTimeStampReal() >= 1000);
        Tap("UIMainMenu/btnGoToShop");
        Tap("UIShopNew/folderBoxes");
        Tap("UIShopNew/objFrameBoxes/btnItemBox");
        Host.Wait(0.5f);
        // The back key closes the box dialog without taking a reward.
        Host.Key(KeyCode.Escape);
        Assert.False(Shown("UIShopNew/panelDialog"));
        Tap("UIShopNew/objFrameBoxes/btnItemBox");
        Host.Wait(0.5f);
        // The first ad ever is the bundled video, then the game's own card.
        Tap("UIShopNew/panelDialog/btnDialogShowAds");
        Host.Wait(4f);
        // After 4 s of the bundled video, the game's own ad card is closed.
        Tap("AdsController/cardHeroesAd/btnClose");
        Tap("UIShopNew/panelDialog/btnDialogGetReward");
        Assert.False(string.IsNullOrEmpty(StoragePlayerDataOperations.GetInventoryItem_Id(0)));
        // An hour's cooldown, give or take the seconds between the server's real clock and the
        // game's faster simulated time.
        Assert.Matches("^(60м 0\\dс|59м [45]\\dс)$", Text("UIShopNew/objFrameBoxes/btnItemBox/Label"));
        Host.Wait(0.5f);
        Tap("UIShopNew/objFrameBoxes/btnHeartBox");
        Host.Wait(0.5f);
        Tap("UIShopNew/panelDialog/btnDialogShowAds");
        Tap("UIShopNew/panelDialog/btnDialogGetReward");
        // The heart box's reward takes the hearts from 5 to 6.
        Assert.Equal(6, StoragePlayerData.inst.heartEnergy);
    }

    [Fact]
    public void TheGoldFolderSellsTheServersPacksAtTheStoresPricesAndCreditsOnlyAPaidOne()
    {
        StartServer(0);
        Host.Start();
        // Waits until the server's packs have been loaded into the product list.
        WaitFor(() => UIShopNew_Gold.listOfProducts.Count > 0);
        Tap("UIMainMenu/btnGoToShop");
        Assert.Equal("500 золота", Text("UIShopNew/objFrameGold/elements1/titleLabel"));
        Assert.Equal("4.49 USD", Text("UIShopNew/objFrameGold/elements1/priceLabel"));
        // Only the packs the server sent are shown, so a third element is hidden.
        Assert.False(Shown("UIShopNew/objFrameGold/elements3"));
        Tap("UIShopNew/objFrameGold/elements1/btnBuy");
        // With purchases not allowed, the tap credits nothing and the gold stays at 50.
        Assert.Equal(50, StoragePlayerData.inst.gold);
        try
        {
            Prime31.IAPModule_v02.purchasesAllowed = true;
            Tap("UIShopNew/objFrameGold/elements1/btnBuy");
        }
        finally
        {
            // The flag is static, so finally resets it even if the tap throws, and later tests do
            // not see it set.
            Prime31.IAPModule_v02.purchasesAllowed = false;
        }
        // The paid 500-gold pack is credited on top of the 50 (600).
        Assert.Equal(600, StoragePlayerData.inst.gold);
    }
}
