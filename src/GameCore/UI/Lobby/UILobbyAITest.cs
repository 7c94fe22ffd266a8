/*
 * AI-test variant of the lobby. InitScreen builds the same session players, difficulty split and
 * instant early joiners as the normal lobby, but there are no timers. Each Update adds one player
 * until five are present, taking the maniac first whenever it is missing. A Start button sends
 * currentUser to the main menu spawn, and Back returns to character selection. Slot counters are
 * shared by the join and init methods, as in the normal lobby.
 */
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game.Controller.AI;
using static GameCore.Common.StateMachine;
using GameCore.UI.Common;
using GameCore.Common.AudioSystem;
using GameCore.UI.CharacterSelection;
using GameCore.UI.MainMenu;
using GameCore.Data;

namespace GameCore.UI.Lobby
{
public class UILobbyAITest : UnityEngine.MonoBehaviour, UIRootNode {

private const int maxCountPlayers = 5;


public UILabel labelCounter;
public UIButton BtnBack;
public UIButton BtnStart;
public UILobby_CharAnimator[] playerSurvivals = new UILobby_CharAnimator[4];
/// <summary>
/// Inspector order of the slot objects from before the shuffle, used by SpawnPlayers to match
/// shuffled slots.
/// </summary>
UnityEngine.GameObject[] playerSurvivalsNumeric = new UnityEngine.GameObject[4];
public UILobby_ManiakAnimator playerManiak = new UILobby_ManiakAnimator();

int maniakCount = 0;
int survivalCount = 0;
bool isForceInitState = false;
bool isPlayerManiakValue = false;
int currentTimerLabel = 0;

UserData currentUser;


public static UILobbyAITest instance {get{ return StateMachine.PanelPool.Get<UILobbyAITest>(); }}


/// <summary>
/// Maniac first, then each original slot's survivor, looked up by finding which shuffled index now
/// holds that slot object.
/// </summary>
public void SpawnPlayers () {
	InitGameLogicCharacter(GameSessionData.maniac);
	
	for (int i = 0; i < 4; ++i) {			
		for (int j = 0; j < 4; ++j) {
			if (playerSurvivalsNumeric[i] == playerSurvivals[j].gameObject) {
				InitGameLogicCharacter(GameSessionData.survivors[j]);
				break;
			}
		}
	}
}


bool isAwaked = false;
/// <summary>
/// Guarded so the explicit call from InitScreen and Unity's own call add each button handler only
/// once.
/// </summary>
void Awake () {
	if (isAwaked) return;
	isAwaked = true;
	
	for (int i = 0; i < 4; ++i) {
		playerSurvivalsNumeric[i] = playerSurvivals[i].gameObject;
	}

	EventDelegate.Add(BtnBack.onClick, () => {
		AudioManager.Play(AudioList.MenuClick);
		UICharacterSelection.instance.InitScreen();
	});

	// Uses currentUser from InitScreen, unless SpawnPlayers has since replaced it.
	EventDelegate.Add(BtnStart.onClick, () => {
		AudioManager.Play(AudioList.MenuClick);
		UIMainMenu.instance.Spawn(currentUser);
	});
}


public void InitScreen (bool isPlayerManiak) {
	Awake();

	isPlayerManiakValue = isPlayerManiak;
	UILoadingScreen.instance.Prepare("Бункер", !isPlayerManiak);
	
	SetNull();
	ResourceCollection.MainResourcesCollection.SetNullAvatarsList();
	
	ShuffleArray();
	ShuffleArray();
	
	GameSessionData.survivors[0].GenerateRandom(false);
	GameSessionData.survivors[1].GenerateRandom(false);
	GameSessionData.survivors[2].GenerateRandom(false);
	GameSessionData.survivors[3].GenerateRandom(false);
	GameSessionData.maniac.GenerateRandom(true);
	
	GameSessionData.PlayerData dataToInit;
	if (isPlayerManiakValue) {
		GameSessionData.maniac.isCurrentPlayer = true;
		GameSessionData.maniac.playerName = "Вы";
		GameSessionData.maniac.characterId = StoragePlayerData.inst.selectedManiak;
		dataToInit = GameSessionData.maniac;
	} else {
		GameSessionData.survivors[0].isCurrentPlayer = true;
		GameSessionData.survivors[0].playerName = "Вы";
		GameSessionData.survivors[0].characterId = StoragePlayerData.inst.selectedSurvival;
		dataToInit = GameSessionData.survivors[0];
	}
	currentUser = new UserData(dataToInit);
	
	var localPlayerInfo = StoragePlayerData.inst.dictionaryCharacters[currentUser.characterId];

	// Determining the difficulty level
	int difficulty = StoragePlayerDataOperations.GetCharRank(localPlayerInfo.id) + 3;
	// With character rank r, the maniac gets aiLevel r and a random rank from r+2 to r+4.
	GameSessionData.maniac.aiLevel = difficulty - 3;
	GameSessionData.maniac.rank = UnityEngine.Random.Range(difficulty - 1, difficulty + 2);
	// Remaining difficulty is split by ceiling over the survivors left. For r=0 (d=3): 1, 1, 1, 0.
	// The level-0 survivor takes the zero branch and gets a rank of 1 to 3.
	for (int i = 0; i < 4; ++i) {
		int survivorDifficultyLevel = (int)System.Math.Ceiling((double)difficulty / (4 - i));
		GameSessionData.survivors[i].aiLevel = survivorDifficultyLevel;
		GameSessionData.survivors[i].rank = ((survivorDifficultyLevel > 0) ? (survivorDifficultyLevel - 1) * 3 : 0) + UnityEngine.Random.Range(1, 4);
		difficulty -= survivorDifficultyLevel;
	}

	// The local player's stored rank replaces the generated one.
	dataToInit.rank = localPlayerInfo.rank;
	
	// Only survivor slots are bound here. The maniac animator takes no parameters.
	for (int i = 0; i < 4; ++i) {
		playerSurvivals[i].InitParams(i);
	}

	// sets all waitingplayers
	isForceInitState = true;
	// isForceInitState makes these joins snap to their finished look.
	if (isPlayerManiak) {
		InitManiak();
	} else {
		InitSurvival();
	}
	
	// Zero to three early joiners, with the loop ending at the first roll below 0.3, 0.5 and then
	// 0.7.
	for (int i = 0; i < 3; ++i) {
		if (UnityEngine.Random.value < 0.3f + 0.2f*i) break;
		JoinPlayer();
	}

	isForceInitState = false;
	
	// set other things
	StateMachine.State = GameState.Lobby;
}

void InitGameLogicCharacter (GameSessionData.PlayerData plData) {
	UserData user = new UserData(plData);
	if (plData.isCurrentPlayer) {
		currentUser = user;
	}
	ActionManager.LobbyInput(ActionManager.LobbyAction.Join, user);
}


/// <summary>
/// Deterministic: the maniac joins while absent, and survivors join after that.
/// </summary>
void JoinPlayer () {
	if (survivalCount + maniakCount == maxCountPlayers) {
		UnityEngine.Debug.LogError("Все игроки инициализированы");
		return;
	}
	
	if (maniakCount == 0) {
		InitManiak();
	} else if (survivalCount == 4) {
		InitManiak();
	} else {
		InitSurvival();
	}
}

void InitManiak () {
	if (maniakCount < 1) {
		maniakCount += 1;
		
		if (isForceInitState) {
			playerManiak.SetFinish();
		} else {
			playerManiak.PlayFormStart();
		}
	} else {
		UnityEngine.Debug.LogError("Лишняя инициализация маньяка");
	}
}

/// <summary>
/// Fills the shuffled survivor slots in order, using survivalCount as the index.
/// </summary>
void InitSurvival () {
	if (survivalCount < playerSurvivals.Length) {
		if (isForceInitState) {
			playerSurvivals[survivalCount].SetFinish();
		} else {
			playerSurvivals[survivalCount].PlayFormStart();
		}

		survivalCount += 1;
	} else {
		UnityEngine.Debug.LogError("Лишняя инициализация выжившего");
	}
}

/// <summary>
/// Without a start countdown, the lobby fills through CheckTimerAddPlayer and waits for the Start
/// button.
/// </summary>
void Update () {
	UpdateCounter();
	CheckTimerAddPlayer();
}

void SetNull () {
	for (int i = 0; i < playerSurvivals.Length; ++i) {
		playerSurvivals[i].SetNull();
	}
	playerManiak.SetNull();

	maniakCount = 0;
	survivalCount = 0;
	currentTimerLabel = 0;
}


/// <summary>
/// Swaps each slot with i plus 1 plus a random offset, wrapping indices past the end back to the
/// start.
/// </summary>
void ShuffleArray () {
	for (int i = 0; i < playerSurvivals.Length; ++i) {
		UILobby_CharAnimator valueHolder = playerSurvivals[i];
		int randomIndex = i + 1 + NGUITools.RandomRange(0, playerSurvivals.Length - 1);
		if (randomIndex >= playerSurvivals.Length) {
			randomIndex -= playerSurvivals.Length;
		}

		playerSurvivals[i] = playerSurvivals[randomIndex];
		playerSurvivals[randomIndex] = valueHolder;
	}
}

void UpdateCounter () {
	labelCounter.text = string.Format("Игроков в очереди: {0} из {1}", maniakCount + survivalCount, maxCountPlayers);
}


/// <summary>
/// No timer is involved. One player joins, with a sound, every frame until five are present, so the
/// lobby fills within a few frames.
/// </summary>
void CheckTimerAddPlayer () {
	if (maniakCount + survivalCount < maxCountPlayers) {
		AudioManager.Play(AudioList.MenuEvent);
		JoinPlayer();
	}
}

class PlayerData {
	public int avatarNumber = 0;
	public string playerName = "noname";
}
}			
}
