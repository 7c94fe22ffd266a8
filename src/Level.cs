/*
 * Builds and tears down a match's scene from game-logic events. Output handles match-wide actions
 * (spawn, start, drops, end), and Do applies per-player actions to the CharController stored in
 * characters. StartLevel binds map data to the scene controllers found through their static
 * registries and sets up notification listeners. Spawned players each get a character object,
 * listeners and an input or AI component. EndLevel finishes the match and calls Reset, which
 * empties the shared collections and disposes the subscriptions gathered in tails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using GameCore.Tools;
using GameCore.Data;
using GameCore.Server;
using GameCore.Server.Game;
using GameCore.Profile;
using GameCore.Common;
using GameCore.Common.Game;
using static GameCore.Common.ActionManager;
using GameCore.Common.Lobby;
using GameCore.Common.Game.Objects;
using GameCore.UI.Map;
using GameCore.UI.Prefab;
using GameCore.Common.Game.Controller.AI;
using GameCore.Data.MapObjects;
using GameCore.UI.Map.Minimap;
using GameCore.UI.Common;
using GameCore.UI.Rewards;
using GameCore.Common.Game.Controller.Player;
using GameCore.Enums;
using Random = UnityEngine.Random;
using CielaSpike;

public class Level : MonoBehaviour
{
	public const float lowFearLevel = 0.2f;
	/// <summary>
	/// Radius around _center, the maniac spawn, inside which steps are ignored by both step
	/// listeners in CreateCharController.
	/// </summary>
	public const float noStepsDistance = 7.5f;
	private static Level instanceValue;

	public Material emptyMaterial;

	public LevelData levelData;

	public CameraController cameraController;
	public CharController characterController;
	public Transform container;

	/// <summary>
	/// Set to true for the whole of EndLevel, so the death and escape listeners do not call Quit
	/// again while the match is already ending.
	/// </summary>
	public static bool gameFinalization = false;

	
	/// <summary>
	/// Looked up under the "/Map" root on first access and cached; Unity's null check makes it
	/// search again after the cached object has been destroyed.
	/// </summary>
	public static Level instance {
		get {
			if (instanceValue == null) {
				instanceValue = GameObject.Find("/Map").GetComponentInChildren<Level>();
			}
			return instanceValue;
		}
	}

	public static CharController playerCharacter {
		get {return instance.characterController;}
	}

	/// <summary>
	/// Compares by reference, checks survivors before maniacs, and returns null if no character
	/// matches.
	/// </summary>
	public static CharController GetCharacterByPlayerObject(PlayerObject po)
	{
		foreach(CharController sv in Level.instance.survivors)
			if(sv.playerObject == po)
				return sv;

		foreach(CharController mn in Level.instance.maniacs)
			if(mn.playerObject == po)
				return mn;
		
		return null;
	}

	Point _center;
	public bool inited;

	/// <summary>
	/// Keyed by PlayerObject; entries are added in CreateCharController and removed only through
	/// RemoveCharacter.
	/// </summary>
	public Dictionary<IMapObject, CharController> characters = new Dictionary<IMapObject, CharController>();
	public List<CharController> survivors = new List<CharController>();
	/// <summary>
	/// Static, so it outlives the Level instance; Reset clears it.
	/// </summary>
	public static List<CharController> listOfChars = new List<CharController>();
	public List<CharController> maniacs = new List<CharController>();
	public Dictionary<IMapObject, MapObject> mapObjects = new Dictionary<IMapObject, MapObject>(); 
	public Dictionary<IMapObject, DropView> drops = new Dictionary<IMapObject, DropView>();
	/// <summary>
	/// Character objects and drop views that Reset destroys in one pass.
	/// </summary>
	public List<GameObject> toDestroy = new List<GameObject>();

	public Stream<MinimapNotification> notifications = new Stream<MinimapNotification>();
	public Stream<Step> steps = new Stream<Step>();
	/// <summary>
	/// Collects level-wide subscriptions so that Reset can dispose them together.
	/// </summary>
	ConnectionCollector tails = new ConnectionCollector();

	/// <summary>
	/// Each case casts parameters to the types it expects, so arguments of the wrong type throw
	/// InvalidCastException.
	/// </summary>
	public void Output(GameAction action, params object[] parameters) {
		switch(action)
		{
			case GameAction.Spawn:
				SpawnPlayer((PlayerObject)parameters[0]);
				break;
			case GameAction.Start:
				StartLevel((List<MapObject>)parameters[0]);
				break;
			case GameAction.Drop:
				DropItem((DropObject)parameters[0]);
				break;
			case GameAction.DropDisappeared:
				// A null drop or one that is no longer tracked is ignored.
				DropObject item = (DropObject)parameters[0];
				if(item != null)
				{
					if(drops.ContainsKey(item))
					{
						DropView drop = drops[item];
						Destroy(drop.gameObject);
						drops.Remove(item);
					}
				}
				break;
			case GameAction.End:
				StartCoroutine(EndLevel((bool)parameters[0], (bool)parameters[1]));
				break;
		}
	}

	/// <summary>
	/// Actions for targets with no character are dropped silently.
	/// </summary>
	public void Do(IMapObject target, PlayerAction action, params object[] parameters)
	{
		if(!characters.ContainsKey(target))
		{
			return;
		}
		
		switch (action)
		{
			case PlayerAction.Move:
				characters[target].Move((Point)parameters[0]);
				break;
			case PlayerAction.SetState:
				characters[target].SetState((PlayerState)parameters[0]);
				break;
			case PlayerAction.SetActivity:
				characters[target].SetActivity((PlayerActivity)parameters[0]);
				break;
			case PlayerAction.CollectDrop:
				DropObject drop = (DropObject)parameters[0];
				if (drop != null)
				{
					// Only a drop that is still tracked is handed to the character, so the same
					// drop can be collected only once.
					if (drops.ContainsKey(drop))
					{
						DropView view = drops[drop];
						Destroy(view.gameObject);
						drops.Remove(drop);
						characters[target].CollectDrop(drop);
					}
				}
				break;
			case PlayerAction.Hang:
				characters[target].Hang((SpawnPoint)parameters[0]);
				break;
			case PlayerAction.Scream:
				((PlayerObject) target).screamStream.Send((Scream) parameters[0]);
				break;
			case PlayerAction.Heal:
				break;
			case PlayerAction.Free:
				break;
			case PlayerAction.Repair:
				break;
			case PlayerAction.Unlock:
				break;
			case PlayerAction.Death:
				characters[target].SetDeathProgress((float)parameters[0]);
				break;
		}
	}

	public void Act(IMapObject actor, IMapObject target, PlayerAction action, params object[] parameters)
	{
	}

	void StartLevel(List<MapObject> objects)
	{
		_center = GameLogic.maniacSpawn.position;

		// Each level start lowers the current character's rank and uses one heart energy.
		StoragePlayerData_Character character = StoragePlayerData.inst.dictionaryCharacters[LobbyController.currentUser.characterId];
		StoragePlayerDataOperations.RankDown(character.id);

		StoragePlayerData.inst.heartEnergy--;
		// A match left by the exit button never reached the rewards' reset.
		RewardsController.ResetRewards();

		var spawns = FindObjectsOfType<SpawnPoint>().ToList();
		// Spawn points marked hidden are removed from the scene before play.
		spawns.ForEach(sp => {if(sp.hidden) Destroy(sp.gameObject);});

		var doors = objects.OfType<Door>().ToList();
		doors.ForEach(delegate(Door door) {
			// Every object type is matched to its controller through that controller's static
			// registry, keyed by spawn point.
			DoorController doorController = DoorController.doors[door.spawnPoint];
			if(doorController == null){
				return;
			}
			doorController.door = door;
			PlayerStatusbarManager.inst.InitTarget(door, doorController.spawn.gameObject);
		});

		var gates = objects.OfType<Gate>().ToList();
		gates.ForEach(delegate(Gate gate) {
			GateController gateController = GateController.gates[gate.spawnPoint];
			if(gateController == null){
				return;
			}
			gateController.gate = gate;
			// Gates, chests and generators each block pathfinding over their area.
			gateController.DisableWalkability();
			PlayerStatusbarManager.inst.InitTarget(gate, gateController.spawn.gameObject);
			gate.openStartStream.Listen(delegate() {
					MinimapNotification notification = new MinimapNotification()
						{minimapEvent = MinimapEvent.Door, target = gate, text = "Жертвы открывают дверь"};
					notifications.Send(notification);
				}, Priority.Normal);
		});

		var chests = objects.OfType<Chest>().ToList();
		chests.ForEach(delegate(Chest chest) {
			ChestController chestController = ChestController.chests[chest.spawnPoint];
			if(chestController == null){
				return;
			}
			chestController.chest = chest;
			PlayerStatusbarManager.inst.InitTarget(chest, chestController.gameObject);
			chestController.DisableWalkability();
		});

		var generators = objects.OfType<Generator>().ToList();
		generators.ForEach(delegate(Generator generator) {
			GeneratorController generatorController = GeneratorController.generators[generator.spawnPoint];
			if(generatorController == null){
				return;
			}
			generatorController.generator = generator;
			PlayerStatusbarManager.inst.InitTarget(generator, generatorController.gameObject);
			generatorController.DisableWalkability();
			generator.explodeStream.Listen(delegate() {
					MinimapNotification notification = new MinimapNotification()
						{minimapEvent = MinimapEvent.Explode, target = generator, text = "Генератор взорвался"};
					notifications.Send(notification);
				}, Priority.Normal);
		});

		// Only successful screams reach the minimap; the local player also sees a top-line message
		// for 3 seconds, with one text for FEAR and another for any other type.
		GameLogic.survivors.ForEach(delegate(PlayerObject player) {
			player.screamStream.Listen(delegate (Scream scream) {
					if(!scream.success)
					{
						return;
					}
					MinimapNotification notification = scream.notification;
					if (notification != null)
					{
						notifications.Send(notification);
					}
							
					if(player.isOurPlayerObject)
					{
						if(scream.type == Scream.FEAR)
							UIMapTopLine.inst.SetInfo("[A5A5A5FF]Вы кричите от страха", 3);
						else
							UIMapTopLine.inst.SetInfo("[A5A5A5FF]Вы кричите от боли", 3);
					}
				}, Priority.Normal).AddTo(tails);

		});

		// Keyed by the object itself, so a duplicate object makes ToDictionary throw.
		mapObjects = objects.ToDictionary(obj => (IMapObject)obj);
		StateMachine.State = StateMachine.GameState.Game;
        UIMap.inst.Set(LobbyController.currentUser.role);

		// Set last, so inited becomes true only after every binding above has run.
		inited = true;
	}

	void SpawnPlayer(PlayerObject player)
	{
		// A non-AI player is taken to be the local player; AI players go through CreateCharacter,
		// which skips players already in the scene.
		if(!player.state.ai)
		{
			PlayerObject.ourPlayerObject = player;
			player.isOurPlayerObject = true;
			InitCharacter(player);
		}
		else
		{
			CreateCharacter(player);
		}
	}
	
	/// <summary>
	/// A normal end plays the result sound, waits 2.5 s and shows rewards; both kinds of end then
	/// reset, with two 0.25 s pauses. A normal end takes about 3 s and a forced end about 0.5 s.
	/// </summary>
	IEnumerator EndLevel(bool force, bool win)
	{
		gameFinalization = true;
		if(!force)
		{
			GameCore.Common.AudioSystem.AudioManager.Play(win ? GameCore.Common.AudioSystem.AudioList.Win : GameCore.Common.AudioSystem.AudioList.Lose);

			var relativeResult = LobbyController.currentUser == null ? win : (LobbyController.currentUser.role == Role.Survivor) == win;
			
			yield return new WaitForSeconds(2.5f);

			UIRewards.instance.Init();
		}
		
		UIDialogs.inst.ForcedFinish();
		GameLogic.Reset();
		
		yield return new WaitForSeconds(0.25f);
		
		Reset();
		yield return new WaitForSeconds(0.25f);
		
        StateMachine.Instance.DestroyGame();
		gameFinalization = false;
	}
	
	void Reset()
	{
		inited = false;
		cameraController.Reset();
		UIMinimap.ClearNotifications();
		listOfChars.Clear();

		survivors.Clear();
		maniacs.Clear();

		levelData.steps.Clear();

		// Always removes the first key, because entries cannot be removed while a foreach
		// enumerates the dictionary; dead=false also destroys each character object.
		while (characters.Count > 0)
		{
			RemoveCharacter((PlayerObject)characters.Keys.First(), false);
		}

		toDestroy.ForEach(Destroy);
		toDestroy.Clear();

		PlayerStatusbarManager.inst.Reset();
		
		if (characterController != null){
			// Destroys only the component; its GameObject has already been destroyed through
			// RemoveCharacter.
			Destroy(characterController);
		}
		tails.Dispose();
	}
	
	void InitCharacter(PlayerObject playerObject)
	{
		CreateCharController(playerObject);
		characterController = characters[playerObject];

		// The camera moves back to the local player whenever its state changes to Normal or
		// Wounded.
		characterController.state.state.Bind(
			delegate (PlayerState state) {
				switch(state) {
				case PlayerState.Normal:
					cameraController.ShowPlayer(characterController);
					break;
				case PlayerState.Wounded:
					cameraController.ShowPlayer(characterController);
					break;
				}
			}, Priority.Normal).AddTo(characterController.tails);

		cameraController.ShowPlayer(characterController);

		// A death ends the match as a loss and an escape ends it as a win, unless the match is
		// already ending.
		playerObject.state.isDead.ListenUpdates(delegate(bool val) {
			if(val && !gameFinalization)
			{
				PlayerDeadFinish();
			}
		}, Priority.Normal).AddTo(tails);

		playerObject.state.isEscaped.ListenUpdates(delegate(bool val) {
			if(val && !gameFinalization)
			{
				UIMap.inst.TweenLight(2f);
				PlayerEscapedFinish();
			}
		}, Priority.Normal).AddTo(tails);

		playerObject.stepStream.Listen(levelData.steps.CreateStep, Priority.Normal).AddTo(tails);

		// The playerAI setting takes priority over the control type; a control type other than
		// Touch or Joystick adds no input component.
		if (SettingsController.instance.playerAI)
		{
			characterController.gameObject.AddComponent<AIController>();
		}
		else
		{
			switch(SettingsController.instance.controlType)
			{
			case ControlType.Touch:
				characterController.gameObject.AddComponent<PlayerTouchController>();
				break;
			
			case ControlType.Joystick:
				characterController.gameObject.AddComponent<PlayerJoystickController>();
				break;
			}
			
		}
	}

	void PlayerDeadFinish()
	{
		GameLogic.Quit(force: false, win: false);
	}
	void PlayerEscapedFinish()
	{
		GameLogic.Quit(force: false, win: true);
	}


	void CreateCharController(PlayerObject playerObject)
	{
		// Builds the character object, registers it in characters, listOfChars and survivors or
		// maniacs, and subscribes it to notifications and steps.
		playerObject.timeBeforeStartGame = UIMap.GetTimerBeforeStart();
		GameObject characterObject = PrefabObject.InstantiatePrefab(playerObject.data.prefabTag, container);
		characterObject.SetActiveSafe(true);
		characterObject.name = playerObject.state.username;
		toDestroy.Add(characterObject);
		
		PlayerStatusbarManager.inst.InitPlayer(playerObject);
		
		CharController controller = characterObject.AddComponent<CharController>();
		controller.Init(playerObject);
		characters[playerObject] = controller;
		listOfChars.Add(controller);

		controller.state.state.Bind(delegate (PlayerState state)
        {
			if(state == PlayerState.Hanged)
			{
				// The hang message uses different text when the hanged character is the one the
				// camera is following.
				if(instance.cameraController.currentPlayer != controller)
				{
					UIDialogs.listOfMessages.Add("[F43D3DFF]Маньяк поймал " + controller.state.shortUsername);
				}
				else
				{
					UIDialogs.listOfMessages.Add("[F43D3DFF]Маньяк поймал вас.\nЖдите помощи.");
				}
			}
		}, Priority.Normal).AddTo(controller.tails);

		switch(playerObject.state.role)
		{
		case Role.Survivor:
			survivors.Add(controller);
			break;
		case Role.Maniac:
			maniacs.Add(controller);
			break;
		}

		// AI players get an AIController only while bots are enabled.
		if(playerObject.state.ai && SettingsController.instance.bots)
		{
			characterObject.AddComponent<AIController>();
		}
		
		if(playerObject.state.role == Role.Maniac)
		{
			notifications
			    .Listen(delegate(MinimapNotification notification) {playerObject.SendNotification(notification, 0, 0);} , Priority.Normal)
				.AddTo(tails);

			// The maniac sees anyone's Normal or Wounded steps outside the spawn radius. A wounded
			// step lasts 4 s, a normal one 2.5 s, each scaled by the stepping player's modifier
			// and then by the maniac's steps.duration. Example: wounded with modifier 1 and a
			// maniac modifier of 1.5 gives 6 s.
			steps.Listen(delegate(Step step) {
				if(step.position.Distance(_center) < Level.noStepsDistance)
					return;

				if (step.state != PlayerState.Normal && step.state != PlayerState.Wounded)
					return;

				bool wounded = step.state == PlayerState.Wounded;
				step.time = (wounded ? 4f * step.player.GetModifier("stepWounded.duration", 1f) : 2.5f * step.player.GetModifier("stepNormal.duration", 1f)) * playerObject.GetModifier("steps.duration", 1f);
				playerObject.SeeStep(step);
			}, Priority.Normal).AddTo(tails);
		}
		else
		{
			// Survivors see only their own wounded steps, each lasting a fixed 2.5 s.
			steps.Listen(delegate(Step step) {
				if(step.position.Distance(_center) < Level.noStepsDistance)
					return;

				if (step.state != PlayerState.Wounded)
					return;

				if (playerObject != step.player)
					return;

				step.time = 2.5f;
				playerObject.SeeStep(step);
			}, Priority.Normal).AddTo(tails);
		}

		cameraController.AddPlayer(controller);
		PlayerStatusbarManager.inst.InitTarget(playerObject, characterObject);
	}
	
	void CreateCharacter(PlayerObject playerObject)
	{
		if(characters.ContainsKey(playerObject)) return;
		
		CreateCharController(playerObject);
	}
	
	/// <summary>
	/// With dead=true the character object stays in the scene and in toDestroy, so Reset removes it
	/// later.
	/// </summary>
	void RemoveCharacter(PlayerObject playerObject, bool dead)
	{
		if(!characters.ContainsKey(playerObject)) return;
		
		if(!dead)
		{
			GameObject characterObject = characters[playerObject].gameObject;
			toDestroy.Remove(characterObject);
			Destroy(characterObject);
		}
		characters.Remove(playerObject);
	}

	void DropItem(DropObject item)
	{
		DropView drop = Instantiate(levelData.drop, container);
		// Prefab choice: the item's own prefab if it has one, otherwise Gold if goldCount is above
		// zero, otherwise Heart.
		if (item.item != null)
		{
			PrefabObject.InstantiatePrefab(item.item.item.name, drop.item);
		}
		else if(item.goldCount > 0)
		{
			PrefabObject.InstantiatePrefab("Gold", drop.item);
		}
		else
		{
			PrefabObject.InstantiatePrefab("Heart", drop.item);
		}

		// Add throws if the same DropObject is dropped twice.
		drops.Add(item, drop);
		GoToButton.Init(item, drop);
		
		GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.ItemDrop);
		GameCore.Common.AudioSystem.AudioManager.AddSound3D(GameCore.Common.AudioSystem.AudioManager.lastUsedSource, drop.transform);
		drop.Init(item.removeByTimer);
		toDestroy.Add(drop.gameObject);

		TweenPosition tween = drop.gameObject.AddComponent<TweenPosition>();
		// The drop moves along an arc from 0.5 above the ground at position to 0.05 above
		// GetPosition over item.appear seconds; its glow turns on when it lands.
		tween.from = GeomUtils.HeightRaycast(item.position) + Vector3.up * .5f;
		tween.to = GeomUtils.HeightRaycast(item.GetPosition()) + Vector3.up * .05f;
		tween.arcDisplacement = Vector3.up * 1.0f;
		tween.duration = item.appear;
		EventDelegate.Add(tween.onFinished, delegate() {drop.glow.gameObject.SetActive(true);});
	}

	public CharController GetNearestTarget(Point from, Role role)
	{
		// Returns null when no character has the role; among equal distances the first one in
		// dictionary order is kept.
		return characters.Values.Where(val => val.state.role == role).OrderBy(val => (val.state.position.value.Distance(from))).FirstOrDefault();
	}
	
	void Update()
	{
		// Runs every frame once the camera follows a player. A survivor counts as still in play
		// unless Dead, Hanged or Escaped, and with none left PlayerDeadFinish is called.
		if(cameraController != null && cameraController.currentPlayer != null)
		{
			bool survivorExists = false;

			foreach (IMapObject key in characters.Keys.ToList()) 
			{
				if(characters[key].playerObject.state.role == Role.Maniac)
					continue;
				var state = characters[key].playerObject.state.state.value;
				if(state == PlayerState.Dead || 
				   state == PlayerState.Hanged || 
				   state == PlayerState.Escaped)
					continue;
				survivorExists = true;
				break;
			}

			if(cameraController.currentPlayer.playerObject.state.role == Role.Maniac)
			{
				if(!survivorExists)
				{
					PlayerDeadFinish();
				}
			}
			else
			{
				if(!survivorExists)
				{
					PlayerDeadFinish();
				}
			}
		}

		// Iterates over a copy so that destroyed drop views can be removed from drops during the
		// loop; null entries are skipped and kept.
		foreach (KeyValuePair<IMapObject, DropView> pair in drops.ToList())
		{
			var drop = pair.Value;
			if (drop == null)
			{
				continue;
			}
			if (drop.destroyed)
			{
				drops.Remove(pair.Key);
			}
		}
	}
}
