/*
 * Simulates a matchmaking lobby for one local player. InitScreen resets and shuffles the survivor
 * slots, randomizes the session's survivors and maniac, puts the local player into one role, and
 * derives bot AI levels and ranks from the local character's rank. It then instantly shows the
 * local player plus a random number of early joiners. After that, Update counts down one join
 * timer after another until five players are present, then runs a start countdown that passes
 * currentUser to the main menu spawn. maniakCount and survivalCount are shared by every join and
 * init path.
 */
using GameCore.Common;
using static GameCore.Common.StateMachine;
using GameCore.UI.Common;
using GameCore.Common.AudioSystem;
using GameCore.UI.CharacterSelection;
using GameCore.UI.MainMenu;
using GameCore.Data;

namespace GameCore.UI.Lobby
{
public class UILobby : UnityEngine.MonoBehaviour, UIRootNode {

/// <summary>
/// One maniac plus four survivors. Joining and the timers compare the sum of both counters against
/// this.
/// </summary>
private const int maxCountPlayers = 5;
private const float timerStartValue = 5f;
private const float maniakChanceJoin = 0.30f;
private const float minTimerAddPlayer = 1.5f;
private const float maxTimerAddPlayer = 10f;


public UILabel labelCounter;
public TweenScale tsMainAnchor;
public UnityEngine.GameObject objTimerAnchor;
public UILabel labelTimer;
public UIButton BtnBack;
public UILobby_CharAnimator[] playerSurvivals = new UILobby_CharAnimator[4];
/// <summary>
/// Keeps the inspector order of the slot objects from before shuffling, so SpawnPlayers can match
/// shuffled slots back to it.
/// </summary>
UnityEngine.GameObject[] playerSurvivalsNumeric = new UnityEngine.GameObject[4];
public UILobby_CharAnimator playerManiakAnimator;

int maniakCount = 0;
int survivalCount = 0;
float timerToAdd = 0f;
float timerToStart = 0f;
bool isForceInitState = false;
bool isPlayerManiakValue = false;
int currentTimerLabel = 0;

UserData currentUser;


public static UILobby instance {get{ return StateMachine.PanelPool.Get<UILobby>(); }}


/// <summary>
/// Joins the maniac first, then the survivors ordered by the original slot objects. For each
/// original slot it finds the shuffled index j holding that object and joins survivors[j], which
/// InitParams bound to that index.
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
/// The guard lets InitScreen call Awake explicitly before Unity does. The second call returns
/// early, so the click handler is added only once.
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

	// The back button is shown only in non-release builds.
	BtnBack.SetActiveSafe(!ActionManager.Instance.isReleaseVersion);
}


public void InitScreen (bool isPlayerManiak) {
	Awake();

	isPlayerManiakValue = isPlayerManiak;
	UILoadingScreen.instance.Prepare("Бункер", !isPlayerManiak);
	
	SetNull();
	ResourceCollection.MainResourcesCollection.SetNullAvatarsList();
	
	// Two passes of the slot shuffle make the order of bot slots on screen random each time.
	ShuffleArray();
	ShuffleArray();
	
	GameSessionData.survivors[0].GenerateRandom(false);
	GameSessionData.survivors[1].GenerateRandom(false);
	GameSessionData.survivors[2].GenerateRandom(false);
	GameSessionData.survivors[3].GenerateRandom(false);
	GameSessionData.maniac.GenerateRandom(true);
	
	GameSessionData.PlayerData dataToInit;
	// The local player takes over either the maniac or survivors[0]. survivors[0] is bound to the
	// slot InitSurvival fills first, so a local survivor appears first.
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
	// With character rank r, difficulty is r+3. The maniac gets aiLevel r and a rank from r+2 to
	// r+4, because Range's upper bound is exclusive.
	GameSessionData.maniac.aiLevel = difficulty - 3;
	GameSessionData.maniac.rank = UnityEngine.Random.Range(difficulty - 1, difficulty + 2);
	// Splits the difficulty across the survivors by taking the ceiling of what remains divided by
	// the survivors left. For r=2 (d=5): 2, 1, 1, 1. Rank is (level-1)*3 plus 1 to 3, so level 2
	// gives 4 to 6.
	for (int i = 0; i < 4; ++i) {
		int survivorDifficultyLevel = (int)System.Math.Ceiling((double)difficulty / (4 - i));
		GameSessionData.survivors[i].aiLevel = survivorDifficultyLevel;
		GameSessionData.survivors[i].rank = ((survivorDifficultyLevel > 0) ? (survivorDifficultyLevel - 1) * 3 : 0) + UnityEngine.Random.Range(1, 4);
		difficulty -= survivorDifficultyLevel;
	}

	// Applied after the bot loop, so the local player shows its real stored rank, not a generated
	// one.
	dataToInit.rank = localPlayerInfo.rank;

	
	for (int i = 0; i < 4; ++i) {
		playerSurvivals[i].InitParams(i);
	}		
	// -1 binds this animator to the maniac.
	playerManiakAnimator.InitParams(-1);
	
	// sets all waitingplayers
	isForceInitState = true;
	// While isForceInitState is set, each init snaps its slot to the finished state instead of
	// animating.
	if (isPlayerManiak) {
		InitManiak();
	} else {
		InitSurvival();
	}
	
	// Stops at the first roll below 0.3, 0.5 and then 0.7. Extra joiners: none at 30%, one at 35%,
	// two at 10.5%, three at 24.5%.
	for (int i = 0; i < 3; ++i) {
		if (UnityEngine.Random.value < maniakChanceJoin + 0.2f*i) break;
		JoinPlayer();
	}

	isForceInitState = false;
	
	// set other things
	SetTimerAddPlayer();
	// Zero keeps CheckTimerToStart idle until SetTimerStart arms it.
	timerToStart = 0f;
	StateMachine.State = GameState.Lobby;
}

void InitGameLogicCharacter (GameSessionData.PlayerData plData) {
	UserData user = new UserData(plData);
	if (plData.isCurrentPlayer) {
		instance.currentUser = user;
	}
	ActionManager.LobbyInput(ActionManager.LobbyAction.Join, user);
}


/// <summary>
/// While no maniac is present, each join brings a maniac with 30% chance. Once four survivors are
/// in, the maniac is forced.
/// </summary>
void JoinPlayer () {
	if (survivalCount + maniakCount == maxCountPlayers) {
		UnityEngine.Debug.LogError("Все игроки инициализированы");
		return;
	}
	
	if ( (maniakCount == 0 && UnityEngine.Random.value < maniakChanceJoin) || (survivalCount == 4)) {
		InitManiak();
	} else {
		InitSurvival();
	}
}

void InitManiak () {
	if (maniakCount < 1) {
		maniakCount += 1;
		
		if (isForceInitState) {
			playerManiakAnimator.SetFinish();
		} else {
			playerManiakAnimator.PlayFormStart();
		}
	} else {
		UnityEngine.Debug.LogError("Лишняя инициализация маньяка");
	}
}

/// <summary>
/// Survivor slots are filled in shuffled order, with survivalCount as the index.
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

void Update () {
	UpdateCounter();
	UpdateStartTimer();
	CheckTimerAddPlayer();
	CheckTimerToStart();
}

void SetNull () {
	for (int i = 0; i < playerSurvivals.Length; ++i) {
		playerSurvivals[i].SetNull();
	}
	playerManiakAnimator.SetNull();

	maniakCount = 0;
	survivalCount = 0;
	currentTimerLabel = 0;

	objTimerAnchor.SetActiveSafe(false);
}


/// <summary>
/// Swaps each slot with the index i plus 1 plus a random offset, wrapped past the end. For example,
/// i=3 with offset 1 gives 5, which wraps to 1.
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
/// When the whole seconds fall below the shown number, it plays a heartbeat and the label pulse,
/// and updates the text 0.2 s later. While the pulse tween is still enabled it does nothing, so
/// each tick pulses once.
/// </summary>
void UpdateStartTimer () {
	var roundedTimer = (int)timerToStart;
	if (roundedTimer < currentTimerLabel) {
		if (!labelTimer.GetComponent<TweenScale>().enabled) {
			AudioManager.Play(AudioList.HeartBit);
			Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(labelTimer.GetComponent<TweenScale>());
			Invoke("UpdateStartTimerForce", 0.2f);
		}
	} else {
		UpdateStartTimerForce();
	}
}

void UpdateStartTimerForce () {
	var roundedTimer = (int)timerToStart;
	currentTimerLabel = roundedTimer;
	labelTimer.text = roundedTimer.ToString();
}

/// <summary>
/// A full lobby waits 2 s before arming the start countdown. Otherwise the wait is random from 1.5
/// to 10 s, or 0.3 to 2 s in non-release builds.
/// </summary>
void SetTimerAddPlayer () {
	if (maniakCount + survivalCount == maxCountPlayers) {
		timerToAdd = 2.0f;
	} else {
		timerToAdd = minTimerAddPlayer + UnityEngine.Random.value*(maxTimerAddPlayer-minTimerAddPlayer);

		if (!ActionManager.Instance.isReleaseVersion) {
			timerToAdd *= 0.2f;
		}
	}
}

void SetTimerStart () { 
	// 5 + 1 - 0.01 = 5.99, so the truncated label reads 5 at once and each digit stays about a
	// second. In non-release builds it is 2.99.
	timerToStart = timerStartValue + 1f - 0.01f;

	if (!ActionManager.Instance.isReleaseVersion) {
		timerToStart = 3f - 0.01f;
	}

	objTimerAnchor.SetActiveSafe(true);
	Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(objTimerAnchor.GetComponent<TweenAlpha>());
}

/// <summary>
/// Runs the step once, as the timer crosses zero. A timer that is not positive stays idle.
/// </summary>
void CheckTimerAddPlayer () {
	if (timerToAdd <= 0f) return;
	
	timerToAdd -= UnityEngine.Time.deltaTime;
	if (timerToAdd <= 0f) {
		if (maniakCount + survivalCount < maxCountPlayers) {
			AudioManager.Play(AudioList.MenuEvent);
			JoinPlayer();
			SetTimerAddPlayer();
		} else {
			SetTimerStart();
		}
	}
}

/// <summary>
/// Spawning happens only on the frame the countdown crosses zero.
/// </summary>
void CheckTimerToStart () {
	if (timerToStart <= 0f) return;
	
	timerToStart -= UnityEngine.Time.deltaTime;
	if (timerToStart <= 0f) { // Start game
		UIMainMenu.instance.Spawn(currentUser);
	}
}

class PlayerData {
	public int avatarNumber = 0;
	public string playerName = "noname";
}
}			
}
