/*
 * Shows the selected character's level, experience, rank and up to three rank stars, and attaches
 * tooltip hints to the level and rank buttons. Awake wires the button clicks once. UpdateState
 * must then be called with a character frame to fill the labels from stored player data.
 */
using UnityEngine;
using GameCore.Data;
using GameCore.Unit.Hero;


namespace GameCore.UI.CharacterSelection
{
  public class UICharacterSelection_Rating : MonoBehaviour
  {
    //OBJ
    public UIButton levelBtn;
    public UIButton rankBtn;
    public UILabel level;
    public UILabel exp;
    public UILabel rank;
    public UI2DSprite star1;
    public UI2DSprite star2;
    public UI2DSprite star3;
    //AWAKE
    private void Awake()
    {
      EventDelegate.Add(levelBtn.onClick, () =>
      {
        TooltipManager.instance.SetSpeachText(levelBtn.gameObject, "Уровень и опыт персонажа", 2f,
        TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 60 + Vector3.right * 120);
      });
      EventDelegate.Add(rankBtn.onClick, () =>
      {
        TooltipManager.instance.SetSpeachText(rankBtn.gameObject,
          "Ранг показывает ваш уровень мастерства при игре за этого персонажа", 2f,
        TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 80 + Vector3.right * 110);
      });
    }

    public void UpdateState(UICharacterSelection_CharacterFrame character)
    {
      // The dictionary indexer throws if the character id has no entry.
      StoragePlayerData_Character playerChar = StoragePlayerData.inst.dictionaryCharacters[character.charId];

      level.text
        = string.Empty + playerChar.level;
      exp.text
        = string.Empty + playerChar.exp + " из " + playerChar.nextLevelExp;
      rank.text
        = string.Empty + playerChar.rank;

      // Stars fill in order of rank points: 0 points show none, 2 show the first two, and 3 or
      // more show all three.
      star1.SetActiveSafe(playerChar.rankPoints >= 1);
      star2.SetActiveSafe(playerChar.rankPoints >= 2);
      star3.SetActiveSafe(playerChar.rankPoints >= 3);
    }

  }

}
