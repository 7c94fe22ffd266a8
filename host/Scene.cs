// The host: Unity's part, no game logic. Builds in code the scene that Unity would have loaded:
// the objects the game finds by name, their components, and the objects their inspector fields
// point at, then wakes it the way Unity does (all objects made, then Awake/OnEnable, then Start).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

public static class Scene
{
    // The inspector values the jobs need ("Component.field", or "Component.field.field" into a
    // serializable class).
    public static readonly Dictionary<string, object> Inspector = new Dictionary<string, object>
    {
        ["ActionManager.VersionCode"] = 100,
        ["ActionManager.VersionPostfix"] = "",
        ["ActionManager.isReleaseVersion"] = false,
        ["LevelData.doorOpenTime"] = 1f,
        ["LevelData.deathTime"] = 60f,
    };

    // Per PlayerState: the effect prefix, speed and duration factors of the level.
    static readonly (string name, float speed, float duration)[] States =
    {
        ("normal", 1f, 1f), ("wounded", 0.8f, 1.5f), ("stunned", 0f, 1f), ("hanged", 0f, 1f),
        ("dead", 0f, 1f), ("escaped", 0f, 1f), ("adrenaline", 1.5f, 1f),
    };

    // The screens under /UI Root, each with the parts that the code looks for on its object.
    static readonly Dictionary<string, string[]> Screens = new Dictionary<string, string[]>
    {
        ["UIMainMenu"] = new string[0],
        ["UICharacterSelection"] = new[] { "UICharacterSelection_CategorySwitcher", "UICharacterSelection_SkillWindow" },
        ["UILobby"] = new string[0],
        ["UILobbyAITest"] = new string[0],
        ["UILoadingScreen"] = new string[0],
        ["UIMap"] = new[] { "UIMapTopLine", "UIMapBottomLine", "UIMapEffectsIcons", "PlayerStatusbarManager", "UIMinimap", "UIMapNumericAnimation", "UIMapNumericAnimationExp" },
        ["UIRewards"] = new string[0],
        ["UILevelUp"] = new string[0],
        ["UISettings"] = new string[0],
        ["UIShopNew"] = new[] { "UIShopNew_Boxes", "UIShopNew_Gold", "UIShopNew_Hearts", "UIShopNew_Items", "UIShopNew_Skills" },
        ["UIShop"] = new string[0],
        ["UILogList"] = new string[0],
        ["UIConnectionMessage"] = new string[0],
        ["AdsController"] = new string[0],
        ["UIInternetConnectionError"] = new string[0],
        ["TooltipManager"] = new string[0],
    };

    // Prefab ids the code instantiates, besides the characters' and the items' (read from the config).
    static readonly string[] PrefabIds =
    {
        "Gold", "Heart", "Knife", "Grenade", "HighEnergyEffect", "DarkCloudPlayerTeleportation",
        "effect_GeneratorNotWorking", "ObjectMoveToButton", "ObjectStatusbarPlayer",
    };

    // Components on prefabs (by id) and on PrefabCollection's templates (by name).
    static readonly Dictionary<string, string[]> PrefabParts = new Dictionary<string, string[]>
    {
        ["Character"] = new[] { "AnimationController", "CharacterController" },
        ["effect_GeneratorNotWorking"] = new[] { "GeneratorEffectsController" },
        ["ObjectMoveToButton"] = new[] { "GoToButton", "UIButton", "UIFollowTarget" },
        ["ObjectStatusbarPlayer"] = new[] { "UIStatusBarPlayer", "UIFollowTarget" },
        ["UIAbilityButton"] = new[] { "UIAbilityButton", "UIFollowTarget" },
        ["DarkCloudPlayerTeleportation"] = new[] { "ParticleEffect" },
        ["Popup"] = new[] { "TweenAlpha" },
    };

    // Where a field's object sits when not in a child of its owner named after the field:
    // "X/" in a child of the owner's child X, "X" on X itself, "" on the owner itself.
    static readonly Dictionary<string, string> Place = new Dictionary<string, string>
    {
        ["TooltipManager.bubble_sprite"] = "anchor/",
        ["TooltipManager.bubble_text"] = "anchor/",
        ["TooltipManager.bubble_tail"] = "anchor/",
        ["TooltipManager.wgtLinear"] = "itemDescriptionWidget/",
        ["TooltipManager.labelItemName"] = "itemDescriptionWidget/",
        ["TooltipManager.labelItemDescription"] = "itemDescriptionWidget/",
        ["UIDialogs_Standart.title"] = "popupWindow/",
        ["UIDialogs_Standart.text"] = "popupWindow/",
        ["UIDialogs_Standart.btnMain"] = "popupWindow/",
        ["UIDialogs_Standart.btnSecond"] = "popupWindow/",
        ["UIDialogs_Standart.btnBackGround"] = "popupWindow/",
        ["UIDialogs_Standart.wgtBackground"] = "popupWindow/",
        ["UIDialogs_Standart.anchor"] = "popupWindow/",
        ["UIInternetConnectionError.btnRetry"] = "objForm/",
        ["GalvaroPopupAnimator.objDeactivateOnHide"] = "",
        ["UISettings.popupWindow"] = "",
        ["UIShopNew_Boxes.popup"] = "panelDialog",
        ["UICharacterSelection.wgtFrameSelection"] = "Frames/",
        ["UICharacterSelection.objItemFrameElement"] = "Inventory/",
        ["UICharacterSelection_SkillWindow.labelBuy"] = "panel/btnUpgrade/",
        ["UICharacterSelection_SkillWindow.labelTitle"] = "panel/",
        ["UICharacterSelection_SkillWindow.labelLevel"] = "panel/",
        ["UICharacterSelection_SkillWindow.labelDescription"] = "panel/",
        ["UICharacterSelection_SkillWindow.labelPrice"] = "panel/",
        ["UICharacterSelection_SkillWindow.sprIco"] = "panel/",
        ["UICharacterSelection_SkillWindow.btnUpgrade"] = "panel/",
        ["UICharacterSelection_SkillWindow.btnClose"] = "panel/",
        ["UICharacterSelection_SkillWindow.btnCloseBackGround"] = "panel/",
        ["UICharacterSelection_SkillWindow.popup"] = "panel",
        ["UICharacterSelection.anchorSkillTree"] = "Skills/",
        ["UICharacterSelection.mainSkillAnchor"] = "Skills/",
        ["UICharacterSelection.btnSkillUpgrade"] = "Skills/",
        ["UICharacterSelection.labelSkillDescription"] = "Skills/",
        ["UICharacterSelection.labelSkillPoints"] = "Skills/",
        ["UICharacterSelection_CategorySwitcher.listElementsSkills"] = "Skills",
        ["UICharacterSelection_CategorySwitcher.listElementsItems"] = "Inventory",
        ["UICharacterSelection_CategorySwitcher.btnsDontChangeColor"] = "btnShopTab/btnShop",
        ["UIShopNew_Boxes.btnItemBox"] = "objFrameBoxes/",
        ["UIShopNew_Boxes.btnHeartBox"] = "objFrameBoxes/",
        ["UIShopNew_Hearts.btnBuyOne"] = "objFrameHearts/",
        ["UIShopNew_Hearts.btnBuyFive"] = "objFrameHearts/",
        ["UIShopNew_Boxes.btnDialogShowAds"] = "panelDialog/",
        ["UIShopNew_Boxes.btnDialogClose"] = "panelDialog/",
        ["UIShopNew_Boxes.btnDialogGetReward"] = "panelDialog/",
        ["UIShopNew_Boxes.labelDialogTitle"] = "panelDialog/",
        ["UIShopNew_Boxes.labelDialogText"] = "panelDialog/",
        ["UIShopNew_Boxes.dialogImageItemBoxClosed"] = "panelDialog/",
        ["UIShopNew_Boxes.dialogImageItemBoxOpened"] = "panelDialog/",
        ["UIShopNew_Boxes.dialogImageHeartBoxClosed"] = "panelDialog/",
        ["UIShopNew_Boxes.dialogImageHeartBoxOpened"] = "panelDialog/",
        ["UIShopNew_Boxes.sprItem"] = "panelDialog/",
        ["UIShopNew_Boxes.sprItemFrame"] = "panelDialog/",
        ["UIShopNew_Boxes.sprItemBG"] = "panelDialog/",
        ["UIShopNew_Gold.elements"] = "objFrameGold/",
        ["UIShopNew_Skills.scrollAnchor"] = "objFrameSkills/",
        ["UIShopNew_Items.listContainer"] = "objFrameItems/",
        ["UIShopNew_Items.panelDialog"] = "objFrameItems/",
        ["UIShopNew_Items.dialogTitle"] = "objFrameItems/panelDialog/",
        ["UIShopNew_Items.dialogPriceLabel"] = "objFrameItems/panelDialog/",
        ["UIShopNew_Items.dialogItemArt"] = "objFrameItems/panelDialog/",
        ["UIMap.labelPrepare"] = "panelPrepare/",
        ["UIAbilityButton.button"] = "container/",
        ["UIRewards.rewardTV"] = "labelReward",
        ["UILobby.labelTimer"] = "objTimerAnchor/",
        ["UIMapTopLine.anchor"] = "topLine/",
        ["UIMapTopLine.generatorCounter"] = "generators/",
        ["UIMapCharacterStatus.deathProgress"] = "death/",
        ["UILevelUp_Character.labelLevelNum"] = "level/",
        ["UIAbilityButton.border"] = "container/",
        // An item's count and charge sit on its button, and go with it when the slot empties.
        ["UIItemButton.amount"] = "button/",
        ["UIItemButton.progressBar"] = "button/",
        // Its press trigger sits on the button, the object a finger touches.
        ["UIItemButton.pressEvent"] = "button",
    };

    // What a field's object needs beyond its own component.
    static readonly Dictionary<string, Action<GameObject>> Extra = new Dictionary<string, Action<GameObject>>
    {
        ["UIMainMenu.playWithFriendsButton"] = LockedButton,
        ["UIMainMenu.joinClanButton"] = LockedButton,
        ["UIDialogs.labelGlobalMessage"] = g => Add(g, "TweenAlpha"),
        ["UIInternetConnectionError.objBackground"] = g => Add(g, "TweenAlpha"),
        ["TooltipManager.anchor"] = g => g.SetActive(false),
        ["UIShopNew_Skills.objSkillPrefab"] = g => Prefab(g, "UIShopNew_SkillsItem"),
        ["UIShopNew_Skills.scrollAnchor"] = g => Add(g, "UIScrollView"),
        ["AdsController.cardHeroesAd"] = g => { Wire(g, "btnClose", "OnCloseOwnAd"); Wire(g, "btnDownload", "OnDownloadOwnAd"); },
        ["UICharacterSelection.objPrefabSkillElement"] = g => { Prefab(g); g.name = "SkillFramePrefab"; Icon(g); },
        ["UICharacterSelection.objPrefabItemElement"] = g => { Prefab(g); Icon(g); },
        ["UICharacterSelection.objPrefabSkillLine"] = g => Prefab(g, "UI2DSprite"),
        ["UICharacterSelection.objItemFrameElement"] = g => { Add(g, "UICharacterSelection_InventoryElement"); ItemAnchor(g.transform.parent.gameObject); },
        ["UICharacterSelection.mainSkillAnchor"] = g => g.transform.localPosition = new Vector3(-400f, 0f, 0f),
        ["UICharacterSelection.wgtFrameSelection"] = g => Add(g, "UICharacterSelection_CharacterFrame", "GalvaroSimpleButton"),
        ["UICharacterSelection.anchorSkillTree"] = SkillTree,
        ["UICharacterSelection_CategorySwitcher.btnItems"] = Tab,
        ["UICharacterSelection_CategorySwitcher.btnSkills"] = Tab,
        ["UICharacterSelection_CategorySwitcher.btnClothes"] = Tab,
        ["UICharacterSelection_CategorySwitcher.btnShop"] = Tab,
        ["UICharacterSelection_CharacterFrame.closedFrame"] = g => Add(g, "UIWidget"),
        ["UICharacterSelection_CharacterFrame.mainFrame"] = g => Add(g, "UIWidget"),
        ["UICharacterSelection_CharacterFrame.mainFrameOverlay"] = g => Add(g, "UIWidget"),
        ["UICharacterSelection_SkillWindow.labelBuy"] = g => Add(g.transform.parent.gameObject, "GalvaroWidgetPositioner"),
        ["UILobby_CharAnimator.sprCharacter"] = g => Add(g, "TweenColor", "TweenAlpha"),
        ["UILobby_CharAnimator.objAvatar"] = g => Add(g, "TweenScale", "TweenPosition"),
        ["UILobby_CharAnimator.labelPlayerName"] = g => Add(g, "TweenPosition", "TweenAlpha"),
        ["UILobby_CharAnimator.labelCharacterName"] = g => Add(g, "TweenPosition", "TweenAlpha"),
        ["UILobby_ManiakAnimator.sprManiak"] = g => Add(g, "TweenColor", "TweenAlpha"),
        ["UILobby.objTimerAnchor"] = g => Add(g, "TweenAlpha"),
        ["UILobby.labelTimer"] = g => Add(g, "TweenScale"),
        ["UIMap.panelPrepare"] = g => Add(g, "TweenAlpha"),
        ["UIMap.panelMain"] = g => Add(g, "TweenAlpha", "UIPanel"),
        ["LevelData.drop"] = g => Prefab(g),
        ["LevelData.FollowPlayer"] = g => Add(g, "FollowPlayerController"),
        ["Steps.prefab"] = g => Prefab(g, "SpriteRenderer"),
        // The status line starts hidden; its fade shows it forward (0 to 1) and hides it in reverse.
        ["UIMapTopLine.labelStateLine"] = g => { Add(g, "TweenAlpha"); var fade = g.GetComponent<TweenAlpha>(); fade.from = 0f; fade.to = 1f; g.GetComponent<UIWidget>().alpha = 0f; },
        // The door's and chest's tweens wait for the game to play them.
        ["DoorController.openTween"] = g => ((Behaviour)Get(g, "TweenRotation")).enabled = false,
        ["ChestController.tween"] = g => ((Behaviour)Get(g, "TweenRotation")).enabled = false,
        ["UIRewards.prefabRewardElement"] = g => Add(g, "UIRewards_Element", "TweenScale", "GalvaroSimpleButton"),
        ["UIRewards.sprBackground"] = g => Add(g, "TweenScale"),
        ["UIRewards.btnClose"] = g => Add(g, "TweenScale"),
        ["UILevelUp.positioner"] = g => Add(g, "TweenScale"),
        ["UILevelUp_Character.labelLevelNum"] = g => Add(g.transform.parent.gameObject, "TweenScale"),
        ["UIMapBottomLine.sprSurvivalHeartbit"] = g => Add(g, "TweenScale"),
        ["SimpleObjectPool.prefab"] = g => Add(g, "UILabel", "TweenPosition", "TweenAlpha"),
        ["UIAbilityButton.button"] = g => Add(g, "BoxCollider"),
        ["UISkillButton.button"] = g => Add(g, "BoxCollider"),
        ["UIMapCharacterStatus.stateNormal"] = g => Add(g, "UIWidget"),
        ["UIMapCharacterStatus.stateWounded"] = g => Add(g, "UIWidget"),
        ["UIMapCharacterStatus.stateStunned"] = g => Add(g, "UIWidget"),
        ["UIMapCharacterStatus.stateKilled"] = g => Add(g, "UIWidget"),
        ["UIShopNew_Items.prefab"] = g => { Prefab(g, "UIShopNew_ItemsItem"); Call(g, "btnBuy", Get(g, "UIShopNew_ItemsItem"), "OnBuy"); },
        ["UIShopNew_Items.panelDialog"] = g =>
        {
            g.SetActive(false);
            var items = Get(g.transform.parent.parent.gameObject, "UIShopNew_Items");
            Call(g, "btnAccept", items, "DialogAccept");
            Call(g, "btnDecline", items, "DialogDecline");
        },
    };

    // Fields the game fills while running (the match's characters, the drop a button leads to),
    // and the test lobby's hunter controls, which have no animator: empty in the scene.
    static readonly HashSet<string> Runtime = new HashSet<string>
    {
        "UILobby_CharAI.animator",
        "Level.characterController", "Level.survivors", "Level.maniacs", "Level.toDestroy",
        "CameraController.players", "CameraController.currentPlayer", "FollowPlayerController.target",
        "SmoothFollow.target", "AnimationController.character", "GoToButton.dropView",
    };

    // What every object made for a field of that component type needs.
    static readonly Dictionary<string, string[]> Parts = new Dictionary<string, string[]>
    {
        ["UIShopNew_Folders"] = new[] { "GalvaroSimpleButton" },
        ["UILevelUp_Character"] = new[] { "TweenScale" },
        ["UISlider"] = new[] { "UI2DSprite" },
    };

    // Array and list fields get this many elements; the minimap has a colour per event.
    const int DefaultCount = 4;

    static readonly Assembly game = Assembly.Load("Game");
    static readonly Type[] componentTypes = new[] { game, typeof(GameObject).Assembly }
        .SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
    static readonly HashSet<Component> filled = new HashSet<Component>();

    // Builds the scene and wakes it; the first frame (Step) then runs the Starts.
    public static void Build()
    {
        filled.Clear();
        var res = NewRoot("ResourceCollection", "MainResourcesCollection", "ColorCollection", "ShadersCollection", "TweensCollection");
        var ui = NewRoot("UI Root", "UIRoot", "Camera");
        Child(ui, "Camera", "Camera", "UICamera").tag = "MainCamera";
        Child(ui, "Dialogs", "UIDialogs", "UIDialogs_Standart");
        foreach (var s in Screens)
        {
            var panel = Child(ui, s.Key, s.Key);
            Add(panel, s.Value);
            // Screens start hidden; the state machine shows them (the ad panel stays on).
            if (s.Key != "UIInternetConnectionError" && s.Key != "TooltipManager" && s.Key != "AdsController") panel.SetActive(false);
        }
        BuildPrefabs(ui);
        var map = BuildMap();
        var sm = NewRoot("StateMachine", "ActionManager", "AudioManager", "SettingsController", "StateMachine", "AdvertIdHelper");
        Set(sm, "StateMachine", "map", map);

        foreach (var root in new[] { res, ui, map, sm })
            foreach (var c in root.GetComponentsInChildren<Component>(true).ToList()) Fill(c, 0);
        LobbyBotControls(ui);
        foreach (var kv in Inspector) SetValue(kv.Key, kv.Value);
        foreach (var g in res.GetComponentsInChildren<Transform>(true).Concat(ui.GetComponentsInChildren<Transform>(true)).ToList())
            if (Has(g.gameObject, "GalvaroPopupAnimator") && Components(g.gameObject).Length == 2) g.gameObject.SetActive(false);

        // Every renderer of a designed scene has its material.
        foreach (var r in new[] { ui, map }.SelectMany(root => root.GetComponentsInChildren<Renderer>(true)))
            if (r.sharedMaterial == null) r.sharedMaterial = new Material((Shader)null);

        res.SetActive(true);
        ui.SetActive(true);
        sm.SetActive(true);
    }

    static void BuildPrefabs(GameObject ui)
    {
        // The registry of PrefabObject: an inactive "Prefabs" beside the screens.
        var prefabs = Child(ui, "Prefabs");
        prefabs.SetActive(false);
        var config = Config;
        var ids = new List<string>();
        foreach (var ch in config.GetProperty("Characters").EnumerateArray()) ids.Add(ch.GetProperty("prefab").GetString());
        foreach (var it in config.GetProperty("Items").EnumerateArray()) ids.Add(it.GetProperty("name").GetString());
        foreach (var id in ids.Concat(PrefabIds).Distinct())
        {
            var p = Child(prefabs, id, "PrefabObject");
            Set(p, "PrefabObject", "id", id);
            string[] parts;
            if (PrefabParts.TryGetValue(id, out parts) || (ids.IndexOf(id) >= 0 && ids.IndexOf(id) < config.GetProperty("Characters").GetArrayLength() && PrefabParts.TryGetValue("Character", out parts)))
                Add(p, parts);
        }
        // HighEnergyEffect plays the particles of its first child.
        Child(prefabs.transform.Find("HighEnergyEffect").gameObject, "Particles", "ParticleSystem");

        // PrefabCollection's templates, under an inactive holder so they do not run.
        var collection = Child(ui, "PrefabCollection", "PrefabCollection");
        var templates = Child(collection, "Templates");
        templates.SetActive(false);
        foreach (var id in new[] { "Popup", "UIMapCharacterStatus", "UIAbilityButton", "UIItemButton", "UISkillButton" })
        {
            var t = Child(templates, id, "PrefabObject");
            Set(t, "PrefabObject", "id", id);
            string[] parts;
            Add(t, PrefabParts.TryGetValue(id, out parts) ? parts : new[] { id });
        }
        Child(templates.transform.Find("Popup").gameObject, "Label", "UILabel");
    }

    // A small map: the spawn points of every type, with the controllers of the map objects.
    static GameObject BuildMap()
    {
        var map = NewRoot("Map", "Level", "LevelData", "CameraController", "AstarPath");
        var states = Get(map, "LevelData").GetType().GetNestedType("StateData");
        var array = Array.CreateInstance(states, States.Length);
        for (int i = 0; i < States.Length; i++)
        {
            var s = Activator.CreateInstance(states);
            states.GetField("name").SetValue(s, States[i].name);
            states.GetField("speed").SetValue(s, States[i].speed);
            states.GetField("duration").SetValue(s, States[i].duration);
            array.SetValue(s, i);
        }
        var list = Activator.CreateInstance(states.DeclaringType.GetNestedType("StateList"));
        list.GetType().GetField("states").SetValue(list, array);
        Set(map, "LevelData", "states", list);
        Set(map, "Level", "levelData", Get(map, "LevelData"));
        Set(map, "Level", "cameraController", Get(map, "CameraController"));
        Set(map, "CameraController", "players", Activator.CreateInstance(Field(Get(map, "CameraController").GetType(), "players").FieldType));

        int n = 0;
        void Spawn(string type, float x, float z, params string[] parts)
        {
            var g = Child(map, type + n++, "SpawnPoint");
            g.transform.localPosition = new Vector3(x, 0f, z);
            SetValue(Get(g, "SpawnPoint"), "type", Enum.Parse(Field(Get(g, "SpawnPoint").GetType(), "type").FieldType, type));
            Add(g, parts);
            // An exit takes whoever comes within its spawn point's distance.
            if (type == "Exit") { g.tag = "Exit"; SetValue(Get(g, "SpawnPoint"), "distance", 2f); }
        }
        for (int i = 0; i < 4; i++) Spawn("Survivor", -8f + 2f * i, -10f);
        Spawn("Maniac", 0f, 12f);
        for (int i = 0; i < 6; i++) Spawn("Generator", -15f + 6f * i, 0f, "GeneratorController", "BoxCollider");
        for (int i = 0; i < 6; i++) Spawn("Chest", -15f + 6f * i, 6f, "ChestController", "BoxCollider");
        Spawn("Door", -18f, -15f, "DoorController", "BoxCollider");
        Spawn("Door", 18f, -15f, "DoorController", "BoxCollider");
        Spawn("Gate", 0f, -18f, "GateController", "BoxCollider", "Animator");
        Spawn("Exit", 0f, -24f);
        for (int i = 0; i < 4; i++) Spawn("Gallows", -18f + 12f * i, 15f);
        map.SetActive(false);
        return map;
    }

    // The test lobby's role and level popups of each bot: one on each survivor slot, one on the hunter.
    static void LobbyBotControls(GameObject ui)
    {
        var lobby = Get(ui.transform.Find("UILobbyAITest").gameObject, "UILobbyAITest");
        var slots = ((Array)Field(lobby.GetType(), "playerSurvivals").GetValue(lobby)).Cast<Component>()
            .Concat(new[] { (Component)Field(lobby.GetType(), "playerManiak").GetValue(lobby) });
        foreach (var slot in slots)
        {
            var ai = Get(Child(slot.gameObject, "AI", "UILobby_CharAI"), "UILobby_CharAI");
            if (slot.GetType().Name == "UILobby_CharAnimator") SetValue(ai, "animator", slot);
            Fill(ai, 0);
            foreach (var popup in new[] { "rolePopup", "levelPopup" }) Child(ai.transform.Find(popup).gameObject, "Label", "UILabel");
        }
    }

    // The main menu's switched-off buttons sit in a group with a sibling Label and a Lock that
    // takes their taps.
    static void LockedButton(GameObject button)
    {
        var group = Child(button.transform.parent.gameObject, button.name.Replace("Button", ""));
        button.transform.SetParent(group.transform, false);
        Child(group, "Label", "UILabel");
        Child(group, "Lock", "GalvaroSimpleButton");
    }

    // A button under the ad card whose click calls the AdsController method, as wired in the scene.
    static void Wire(GameObject card, string name, string method)
    {
        var button = Child(card, name, "UIButton").GetComponent<UIButton>();
        Child(button.gameObject, "Label", "UILabel");
        var ads = Get(card.transform.parent.gameObject, "AdsController");
        button.onClick.Add(new EventDelegate(() => ads.GetType().GetMethod(method).Invoke(ads, null)));
    }

    // A button under parent whose click calls the method of target, as wired in the scene's
    // inspector (kept by a copy of a prefab).
    static void Call(GameObject parent, string name, Component target, string method)
    {
        var button = Child(parent, name, "UIButton");
        Child(button, "Label", "UILabel");
        var call = button.AddComponent<SceneCall>();
        call.target = target;
        call.method = method;
    }

    public class SceneCall : MonoBehaviour
    {
        public Component target;
        public string method;

        void OnClick() { target.GetType().GetMethod(method).Invoke(target, null); }
    }

    // The item slots' anchor, left of the inventory grid; the game adds the other two below it.
    static void ItemAnchor(GameObject inventory)
    {
        var anchor = Child(inventory, "ItemAnchor", "UICharacterSelection_ItemAnchor");
        anchor.transform.localPosition = new Vector3(-300f, 0f, 0f);
        Fill(Get(anchor, "UICharacterSelection_ItemAnchor"), 1);
    }

    // The parts of an item or skill icon that the character screen looks up by name; a drag of
    // the icon moves the whole element, and its collider is the icon's size.
    static void Icon(GameObject g)
    {
        var ico = Child(g, "Ico", "UI2DSprite", "GalvaroSimpleButton", "UIDragObject", "Galvaro_SimpleDragObject", "GalvaroLongPress", "BoxCollider");
        ico.GetComponent<UIDragObject>().target = g.transform;
        ico.GetComponent<BoxCollider>().size = new Vector3(130f, 130f, 0f);
        foreach (var name in new[] { "Frame", "Upgrade", "Selected", "ProgressBar", "CounterBg", "BG" }) Child(g, name, "UI2DSprite");
        Child(g, "CounterLabel", "UILabel");
    }

    // The skill trees: per character a child named after its id, holding its skills by position
    // in its config "skills" list.
    static void SkillTree(GameObject tree)
    {
        foreach (var ch in Config.GetProperty("Characters").EnumerateArray())
        {
            var branch = Child(tree, ch.GetProperty("id").GetInt32().ToString());
            int count = ch.GetProperty("skills").GetString().Split(',').Length;
            for (int i = 0; i < count; i++)
                SetValue(Get(Child(branch, "Skill" + i, "UICharacterSelection_SkillElement"), "UICharacterSelection_SkillElement"), "skillID", i);
        }
    }

    static JsonElement Config
    {
        get { return JsonDocument.Parse(File.ReadAllText(System.IO.Path.Combine(Resources.Folder, "Config", "config.json"))).RootElement; }
    }

    // A prefab field points at an asset, not a scene object: its template waits under an inactive
    // holder, so it does not run.
    static void Prefab(GameObject g, params string[] components)
    {
        var parent = g.transform.parent;
        if (parent.name == "Prefabs") return;
        var holder = parent.Find("Prefabs");
        if (holder == null)
        {
            holder = Child(parent.gameObject, "Prefabs").transform;
            holder.gameObject.SetActive(false);
        }
        g.transform.SetParent(holder, false);
        Add(g, components);
    }

    // A category button sits on its folder tab sprite.
    static void Tab(GameObject button)
    {
        var tab = Child(button.transform.parent.gameObject, button.name + "Tab", "UI2DSprite");
        button.transform.SetParent(tab.transform, false);
    }

    // Gives every null serialized field of Component or GameObject type an object carrying that
    // component, and arrays and lists of them their elements, as a designed scene would.
    static void Fill(Component c, int depth)
    {
        if (c == null || depth > 10 || !filled.Add(c) || c.GetType().Assembly != game) return;
        bool admin = false;
        foreach (var f in SerializedFields(c.GetType()))
        {
            // The fields under an admin header ("АДМИНСКИЕ КНОПКИ") are admin elements, but for the
            // switch that shows them.
            var header = f.CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(HeaderAttribute));
            if (header != null) admin = ((string)header.ConstructorArguments[0].Value).Contains("АДМИН");
            string key = f.DeclaringType.Name + "." + f.Name;
            if (Runtime.Contains(key)) continue;
            var ft = f.FieldType;
            var value = f.GetValue(c);
            if (IsRef(ft))
            {
                // A component made with new in a field initializer is no scene object (Unity reads it as null).
                if (!(value is UnityEngine.Object o) || !o || (o is Component nc && nc.gameObject == null))
                {
                    var made = Make(c, f.Name, key, ft, depth);
                    if (admin && f.Name != "btnShowAdmin") Add(made as GameObject ?? ((Component)made).gameObject, "HideAdminElements");
                    f.SetValue(c, made);
                }
            }
            else if (ft.IsArray && IsRef(ft.GetElementType()))
            {
                var a = value as Array;
                if (a == null || a.Length == 0) a = Array.CreateInstance(ft.GetElementType(), Count(key));
                for (int i = 0; i < a.Length; i++)
                    if (!(a.GetValue(i) is UnityEngine.Object e) || !e) a.SetValue(Make(c, f.Name + i, key, ft.GetElementType(), depth), i);
                f.SetValue(c, a);
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsRef(ft.GetGenericArguments()[0]))
            {
                var l = (IList)(value ?? Activator.CreateInstance(ft));
                if (l.Count == 0)
                    for (int i = Count(key); i > 0; i--) l.Add(Make(c, f.Name + l.Count, key, ft.GetGenericArguments()[0], depth));
                f.SetValue(c, l);
            }
            else if (IsAssetList(ft) && (value == null || ((IList)value).Count == 0))
            {
                // Art and colour lists: placeholders (blank sprites, white).
                var el = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
                for (int i = 0; i < Count(key); i++) l.Add(el == typeof(Color) ? Color.white : Activator.CreateInstance(el, true));
                if (ft.IsArray) { var a = Array.CreateInstance(el, l.Count); l.CopyTo(a, 0); f.SetValue(c, a); }
                else f.SetValue(c, l);
            }
            else if (ft == typeof(Color) && value.Equals(default(Color)))
                // A colour left unset is a visible placeholder (white), not transparent black.
                f.SetValue(c, Color.white);
            else if (value == null && ft == typeof(Material))
                f.SetValue(c, new Material((Shader)null));
            else if (value == null && ft.IsClass && ft.IsSerializable && !ft.IsArray && ft != typeof(string) && ft.GetConstructor(Type.EmptyTypes) != null)
                f.SetValue(c, Activator.CreateInstance(ft));
        }
    }

    static object Make(Component owner, string name, string key, Type type, int depth)
    {
        GameObject g;
        string place;
        if (Place.TryGetValue(key, out place))
        {
            var at = place.TrimEnd('/') == "" ? owner.gameObject : Path(owner.gameObject, place.TrimEnd('/'));
            g = place.EndsWith("/") ? Path(at, name) : at;
        }
        else g = Path(owner.gameObject, name);
        object result = g;
        if (type != typeof(GameObject))
        {
            var ct = Concrete(type);
            var comp = GetComponent(g, ct) ?? g.AddComponent(ct);
            if (IsButton(ct) && g.GetComponent<UI2DSprite>() == null)
            {
                // A button is a sprite with its label and icon.
                g.AddComponent<UI2DSprite>();
                Child(g, "Label", "UILabel");
                Child(g, "Ico", "UI2DSprite");
            }
            result = comp;
        }
        string[] parts;
        if (Parts.TryGetValue(type.Name, out parts)) Add(g, parts);
        Action<GameObject> extra;
        if (Extra.TryGetValue(key, out extra)) extra(g);
        foreach (var comp in Components(g)) Fill(comp, depth + 1);
        return result;
    }

    // The object at the path under parent, made if missing.
    static GameObject Path(GameObject parent, string path)
    {
        foreach (var name in path.Split('/'))
        {
            var t = parent.transform.Find(name);
            parent = t != null ? t.gameObject : Child(parent, name);
        }
        return parent;
    }

    static bool IsButton(Type t) { return t == typeof(UIButton) || t.Name == "GalvaroSimpleButton"; }

    static Type Concrete(Type t)
    {
        if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return typeof(Transform);
        if (t == typeof(UIRect)) return typeof(UIWidget);
        if (t == typeof(Collider)) return typeof(BoxCollider);
        if (t == typeof(Renderer)) return typeof(MeshRenderer);
        if (t == typeof(UITweener)) return typeof(TweenAlpha);
        return t;
    }

    static bool IsAssetList(Type t)
    {
        var el = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        return el == typeof(Color) || el == typeof(Sprite);
    }

    static bool IsRef(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

    static int Count(string key)
    {
        // A survivor has three item slots.
        if (key == "UIItems.slots") return 3;
        return key == "UIMinimap.colors" ? Enum.GetValues(game.GetTypes().First(t => t.Name == "MinimapEvent")).Length : DefaultCount;
    }

    // Unity's serialized fields: public or [SerializeField], not [NonSerialized], not static.
    static IEnumerable<FieldInfo> SerializedFields(Type t)
    {
        for (; t != null && t.Assembly == game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    yield return f;
    }

    static GameObject NewRoot(string name, params string[] components)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        Add(g, components);
        return g;
    }

    public static GameObject Child(GameObject parent, string name, params string[] components)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        Add(g, components);
        return g;
    }

    static void Add(GameObject g, params string[] components)
    {
        foreach (var name in components)
        {
            var t = ComponentType(name);
            if (t == null) Console.WriteLine("Host: no component " + name);
            else if (GetComponent(g, t) == null) g.AddComponent(t);
        }
    }

    static bool Has(GameObject g, string component) { var t = ComponentType(component); return t != null && GetComponent(g, t) != null; }

    static Component[] Components(GameObject g)
    {
        return g.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == g).ToArray();
    }

    static Component GetComponent(GameObject g, Type t) { return Components(g).FirstOrDefault(t.IsInstanceOfType); }

    static Type ComponentType(string name) { return componentTypes.FirstOrDefault(t => t.Name == name); }

    public static Component Get(GameObject g, string component)
    {
        var t = ComponentType(component);
        return t == null ? null : GetComponent(g, t);
    }

    static FieldInfo Field(Type t, string name)
    {
        return t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    static void Set(GameObject g, string component, string field, object value) { SetValue(Get(g, component), field, value); }

    static void SetValue(object target, string path, object value)
    {
        if (target == null) return;
        var parts = path.Split('.');
        for (int i = 0; i < parts.Length - 1; i++) target = Field(target.GetType(), parts[i]).GetValue(target);
        Field(target.GetType(), parts[parts.Length - 1]).SetValue(target, value);
    }

    // "Component.field" on every such component of the scene.
    static void SetValue(string key, object value)
    {
        int dot = key.IndexOf('.');
        var t = ComponentType(key.Substring(0, dot));
        if (t == null) return;
        foreach (var c in filled.Where(t.IsInstanceOfType).ToList()) SetValue(c, key.Substring(dot + 1), value);
    }
}
