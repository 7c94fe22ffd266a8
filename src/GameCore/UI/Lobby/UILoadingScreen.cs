/*
 * Loading-screen panel taken from the panel pool. Prepare shows the level name in bold and picks
 * one random hint, from the survivor list or the maniac list depending on the role. Show and Hide
 * toggle the panel's object.
 */
using static GameCore.Common.StateMachine;
using GameCore.UI.Common;
using GameCore.Tools;

namespace GameCore.UI.Lobby
{
public class UILoadingScreen : UnityEngine.MonoBehaviour, UIRootNode {

public UILabel labelLevelname;
public UILabel labelDescription;

/// <summary>
/// Each hint carries its own line breaks. An entry that starts with a newline leaves the first line
/// empty.
/// </summary>
public static string[] hintsSurvivor = {
	"Чините генераторы, чтобы подать электричество\nна запертые ворота",
	"Выход из этого ужасающего места\nнаходится за запертыми воротами",
	"Если вы ранены, то вас могут вылечить\nдругие игроки или аптечка",
	"\nВремя играет против вас",
	"Улучшайте свои навыки, чтобы повысить\nшансы на спасение",
	"Предметы и экипировка - ваш ключ к выживанию",
	"Обязательно помогайте своим товарищам,\nодному не выжить!"
};

public static string[] hintsManiac = {
	"Схватите и принесите в жертву всех,\nкто угодил в ваше логово",
	"Вы можете ломать двери и генераторы,\nкоторые починены не до конца",
	"\nВремя играет против вас",
	"Вы бьете по жертвам автоматически,\nкогда оказываетесь с ними рядом",
	"Улучшайте свои навыки, чтобы убивать\nжертв эффективнее"
};


public static UILoadingScreen instance {get{ return PanelPool.Get<UILoadingScreen>(); }}

public void Prepare (string levelName, bool isSurvival) {
	// "[b]" is NGUI bold markup, so only the name shows, in bold.
	labelLevelname.text = "[b]" + levelName;
	
	if (isSurvival) {
		labelDescription.text = hintsSurvivor.Random();
	} else {
		labelDescription.text = hintsManiac.Random();		
	}
}

public void Show () {
	gameObject.SetActive(true);
}

public void Hide () {
	gameObject.SetActive(false);
}

}			
}
