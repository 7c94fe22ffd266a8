/*
 * Controls one lobby player slot. Awake gathers the slot's tweens with times divided by
 * speedUpAnimations. InitParams binds the slot to a session survivor or the maniac and fills its
 * image, name, rank and avatar. PlayFormStart, SetFinish and SetNull then play, snap or reset all
 * the tweens together, each calling Awake first so they work before Unity's own Awake. Update
 * cross-fades a loading image against the character sprite.
 */
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.UI.Lobby
{
public class UILobby_CharAnimator : UnityEngine.MonoBehaviour {

const float speedUpAnimations = 2f;

public UI2DSprite sprCharacter;
public UI2DSprite objAvatar;
public UILabel labelPlayerName;
public UILabel labelPlayerRank;
public UILabel labelCharacterName;
public TweenAlpha taShadow;
public UI2DSprite sprLoadingChar;

int charNum = 0;
List<UITweener> tweensAnimation = new List<UITweener>();

bool isAwaked = false;
void Awake () {
	if (isAwaked) return;
	isAwaked = true;
	
	// Each time is halved: the avatar scale, listed as 0.5 s after a 2 s delay, runs 0.25 s after
	// 1 s.
	PrepareTween(sprCharacter.GetComponent<TweenColor>(), 1f, 1f);
	PrepareTween(sprCharacter.GetComponent<TweenAlpha>(), 1f, 0f);
	PrepareTween(objAvatar.GetComponent<TweenScale>(), 0.5f, 2f);
	PrepareTween(objAvatar.GetComponent<TweenPosition>(), 0.5f, 2.5f);
	PrepareTween(labelPlayerName.GetComponent<TweenPosition>(), 0.5f, 2.5f);
	PrepareTween(labelCharacterName.GetComponent<TweenPosition>(), 0.5f, 2.5f);
	PrepareTween(labelPlayerName.GetComponent<TweenAlpha>(), 0.5f, 2.5f);
	PrepareTween(labelCharacterName.GetComponent<TweenAlpha>(), 0.5f, 2.5f);
	PrepareTween(taShadow, 0.5f, 2.5f);
}

public GameSessionData.PlayerData playerData {
	get;
	private set;
}

public CharactersStorage.CharacterData characterData {
	get;
	private set;
}

void Update () {
    // Opacity inverse of the character (so smooth animation)
	sprLoadingChar.alpha = 1f - sprCharacter.alpha;
}

public void InitParams (int num) {
	charNum = num;
	
	// A negative number, as the lobby passes with -1, binds the slot to the maniac.
	if (num >= 0) {
		playerData = GameSessionData.survivors[charNum];
	} else {
		playerData = GameSessionData.maniac;
	}
	characterData = CharactersStorage.Characters[playerData.characterId];

	labelCharacterName.text = characterData.name;
    ResourceCollection.MainResourcesCollection.GetCharacterImageHd(playerData.characterId, sprCharacter);
	labelPlayerName.text = playerData.playerName;
	labelPlayerRank.text = string.Empty + playerData.rank;

	// Bots keep their generated avatar. The local player's avatar is then replaced with its
	// character's avatar.
	objAvatar.sprite2D = playerData.playerAvatar;

	if (playerData.isCurrentPlayer)
		ResourceCollection.MainResourcesCollection.GetCharacterAvatar(playerData.characterId, objAvatar);
}

public string ReturnDebug () {
	return charNum.ToString();
}


public void PlayFormStart () {
	Awake();
	
	ResetPositionTweeners();
		
	Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(tweensAnimation);
	
	GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.WindowOpenWind, 1.25f);
}


public void SetNull () {
	Awake();
	
	Galvaro.Tools.GalvaroTweensAnimator.SetNull(tweensAnimation);
}


public void SetFinish () {
	Awake();
	
	ResetPositionTweeners();
	Galvaro.Tools.GalvaroTweensAnimator.SetFinish(tweensAnimation);
}

/// <summary>
/// The labels are refreshed first so their widths are current. With widths 120 and 80, the avatar
/// slides (120+40)/2 = 80 units left.
/// </summary>
void ResetPositionTweeners () {
	labelPlayerName.UpdateNGUIText();
	labelCharacterName.UpdateNGUIText();
	float slideDistance = (UnityEngine.Mathf.Max(labelPlayerName.width, labelCharacterName.width)+40)/2f;
	
	objAvatar.GetComponent<TweenPosition>().from = UnityEngine.Vector3.zero;
	objAvatar.GetComponent<TweenPosition>().to = UnityEngine.Vector3.left*slideDistance;
}

private void PrepareTween (UITweener t, float duration, float delay) {
	t.duration = duration / speedUpAnimations;
	t.delay = delay / speedUpAnimations;
	tweensAnimation.Add(t);
}
}
}
