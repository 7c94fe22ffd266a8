/*
 * Debug controls for one bot. Two popups list the roles and AI levels valid for a maniac or a
 * survivor, and any change writes back into the session PlayerData of the animator's slot, or of
 * the maniac when no animator is assigned.
 */
using System;
using System.Linq;
using GameCore.Common.Game.Controller.AI;

namespace GameCore.UI.Lobby
{
public class UILobby_CharAI : UnityEngine.MonoBehaviour {

public UILobby_CharAnimator animator;
public UIPopupList rolePopup;
public UIPopupList levelPopup;

private GameSessionData.PlayerData _playerData;

void Awake () {
	// Clears the items first, so each popup lists only the option set for this player's role.
	rolePopup.items.Clear();
	levelPopup.items.Clear();
	
	_playerData = (animator != null) ? animator.playerData : GameSessionData.maniac;
	if (_playerData.isManiak) {
		// The "G" format gives the enum member name, which Enum.Parse in the role handler turns
		// back into an AIRole.
		rolePopup.items.AddRange(GameSessionData.maniacRoles.Select(val => val.ToString("G")));
		levelPopup.items.AddRange(GameSessionData.maniacLevels.Select(val => val.ToString()));
	} else {
		rolePopup.items.AddRange(GameSessionData.survivorRoles.Select(val => val.ToString("G")));
		levelPopup.items.AddRange(GameSessionData.survivorLevels.Select(val => val.ToString()));
	}
	
	EventDelegate.Add(rolePopup.onChange, () => {
		SetRole((AIRole)Enum.Parse(typeof(AIRole), rolePopup.value));
	});
	EventDelegate.Add(levelPopup.onChange, () => {
		SetLevel(int.Parse(levelPopup.value));
	});
}

/// <summary>
/// Pushes the stored values back into the popups each time the panel is shown, since the lobby may
/// have regenerated them and pointed the animator at another bot.
/// </summary>
void OnEnable () {
	// Re-reads the animator's data before writing, since InitParams may have bound the slot to
	// different data since Awake.
	_playerData = (animator != null) ? animator.playerData : GameSessionData.maniac;
	SetRole(_playerData.aiRole);
	SetLevel(_playerData.aiLevel);
}

private void SetRole (AIRole role) {
	_playerData.aiRole = role;
	rolePopup.value = role.ToString("G");
	rolePopup.GetComponentInChildren<UILabel>().text = rolePopup.value;
}

private void SetLevel (int level) {
	_playerData.aiLevel = level;
	// The level is stored as its decimal string, which matches the text that int.Parse reads back
	// in the level handler.
	levelPopup.value = string.Empty + level;
	levelPopup.GetComponentInChildren<UILabel>().text = levelPopup.value;
}
}
}
