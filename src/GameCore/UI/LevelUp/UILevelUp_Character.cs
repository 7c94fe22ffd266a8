/*
 * Fills a level-up character card with the character's HD image and stored level, sets up scale
 * tweens on the card, its level badge and its circle, and then activates it. Hide only deactivates
 * the card.
 */
using GameCore.Data;

namespace GameCore.UI.LevelUp
{
public class UILevelUp_Character : UnityEngine.MonoBehaviour {

public TweenScale circleTS;
public UI2DSprite sprCharacter;
public UILabel labelLevelNum;

public void Init (int characterId) {
	ResourceCollection.MainResourcesCollection.GetCharacterImageHd(characterId, sprCharacter);
	int level = StoragePlayerData.inst.dictionaryCharacters[characterId].level;
	labelLevelNum.text = level.ToString();

	UILevelUp.InitTween(gameObject.GetComponent<TweenScale>(), 1, 0f);
	UILevelUp.InitTween(labelLevelNum.transform.parent.GetComponent<TweenScale>(), 2, 0f);
	UILevelUp.InitTween(circleTS, 1, 0.15f);

	gameObject.SetActive(true);
}


public void Hide () {
	gameObject.SetActive(false);
}

}
}
