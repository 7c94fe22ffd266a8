/*
 * Groups the maniac sprite's color and alpha tweens and resets them on first use. Each public
 * method calls Awake first, so it works before Unity's own Awake, then plays, resets or snaps the
 * whole group.
 */
using System.Collections.Generic;

namespace GameCore.UI.Lobby
{
public class UILobby_ManiakAnimator : UnityEngine.MonoBehaviour {

public UI2DSprite sprManiak;
List<UITweener> tweensAnimation = new List<UITweener>();

bool isAwaked = false;
void Awake () {
	if (isAwaked) return;
	isAwaked = true;
		
	tweensAnimation.Add(sprManiak.GetComponent<TweenColor>());
	tweensAnimation.Add(sprManiak.GetComponent<TweenAlpha>());
	
	Galvaro.Tools.GalvaroTweensAnimator.SetNull(tweensAnimation);
}

public void PlayFormStart () {
	Awake();
	Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(tweensAnimation);
}

public void SetNull () {
	Awake();
	Galvaro.Tools.GalvaroTweensAnimator.SetNull(tweensAnimation);
}

public void SetFinish () {
	Awake();
	Galvaro.Tools.GalvaroTweensAnimator.SetFinish(tweensAnimation);
}
}
}
