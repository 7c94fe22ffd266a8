/*
 * Runs the skill slots of the character selection screen: placing skills by drag, clearing a slot
 * by dragging its skill away, and locking slots until the character reaches a level. As with the
 * item slots, the first slot clones itself into two more, and all slots share a static list and
 * the slot being dragged. Drops end in OnCancelDragSkill, which writes to the player's storage.
 * Drawing copies the icon and frame of the matching skill element. Two public static helpers step
 * an alpha value and sum positions; the item slots use the first one.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCore.Data;
using ResourceCollection;
using GameCore.Unit.Hero;
using GameCore.Common.AudioSystem;
using Galvaro.Tools;

namespace GameCore.UI.CharacterSelection
{
  public class UICharacterSelection_SkillAnchor : MonoBehaviour
  {
    //===============================
    //Static
    public static List<UICharacterSelection_SkillAnchor> anchorList =
      new List<UICharacterSelection_SkillAnchor>();

    public static UICharacterSelection_SkillAnchor draggedAnchor = null;

    //===============================
    //CONST

    public const float alphaDiv = 0.02f; //Для уменьшения прозрачности при окончании наведения

    public UIWidget objThis;
    public UIWidget objLight;
    public UILabel labelLevel;

    int levelRequire;
    /// <summary>
    /// Required character level per slot index, with one table for maniak characters and one for
    /// survival characters; slot 0 needs level 0 in both.
    /// </summary>
    static int[] levelsRequirementSurvival
      = new int[3] { 0, 5, 10 };
    static int[] levelsRequirementManiak
      = new int[3] { 0, 7, 15 };

    bool checkLevelRequirement
    {
      get
      {
        // Also stores the required level in levelRequire, which the tooltips and the lock label
        // read afterwards, so the check must run before those reads. Example: a maniak character
        // at level 12 in slot 2 needs 15, so the check fails and levelRequire holds 15.
        if (UICharacterSelection.characterSelected == null) return false;
        levelRequire = 0;
        if (UICharacterSelection.characterSelected.isManiakValue)
          levelRequire = levelsRequirementManiak[skillPos];
        else
          levelRequire = levelsRequirementSurvival[skillPos];

        return UICharacterSelection.characterSelected.getLevelValue >= levelRequire;
      }
    }

    //Вычислить локальный вектор позиции объекта
    public static Vector3 CalculateVector(Transform tr)
    {
      // Adds up localPosition from tr upward until it reaches the selection screen's transform,
      // whose own localPosition is included, or the root; scale and rotation are not applied. A
      // child at (10,0) under a parent at (0,50), which sits directly under the screen at the
      // origin, gives (10,50).
      Vector3 vec = tr.localPosition;
      while (tr != null && tr != UICharacterSelection.instance.transform)
      {
        if (tr.parent == null) return vec;
        tr = tr.parent;
        vec += tr.localPosition;
      }
      return vec;
    }

    public static float FloatToAmount(float amount, float div, float val)
    {
      // Steps val toward amount by div without overshooting: with amount 1 and div 0.02, 0.99
      // becomes 1 rather than 1.01, and a val already equal to amount comes back unchanged.
      if (val > amount)
      {
        val -= div;
        if (val < amount) val = amount;
      }
      else if (val < amount)
      {
        val += div;
        if (val > amount) val = amount;
      }
      return val;
    }

    //===============================
    //STATIC FUNCS
    public static void OnCancelDragSkill()
    {
      bool anchorMatch = false;
      // Unlike the item slots, the loop does not stop at the first match, so every near slot is
      // handled.
      foreach (var a in anchorList)
      {
        if (a.isSkillDragNear)
        {
          anchorMatch = true;
          // A locked slot rejects the skill and shows the level it opens at, read from the
          // levelRequire that the check has just set.
          if (a.checkLevelRequirement)
          {
            AudioManager.Play(AudioList.ItemDrop);

            //Ставим
            a.skillId = UICharacterSelection_SkillElement.draggingElement.skillID;

          }
          else
          {
            AudioManager.Play(AudioList.MenuClickError);
            TooltipManager.instance.SetSpeachText(a.gameObject,
              string.Format("Ячейка откроется на {0} уровне", a.levelRequire.ToString()), 2f,
              TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up*65);
          }
        }
      }
      if (!anchorMatch)
      {
        AudioManager.Play(AudioList.MenuClickError);
        //Бросили предмет в пустое место - возвращение предмета в инвентарь без трат
        if (draggedAnchor != null)
          draggedAnchor.skillId = -1;
      }
      UICharacterSelection_SkillElement.TotalUpdate();
    }

    //TOTAL
    public static void TotalReset()
    {
      foreach (var a in anchorList)
      {
        // -1 is the empty marker that the getter callers and the drawing code test with < 0.
        a.skillId = -1;
      }
      UICharacterSelection_SkillElement.TotalUpdate();
    }

    public static void TotalUpdate()
    {
      foreach (var a in anchorList)
        a.UpdateState();
    }

    //===============================
    //PRIVATE
    int skillId
    {
      get
      {
        // With no character selected, the slot reads as empty.
        if (UICharacterSelection.characterSelected == null) return -1;
        return
          StoragePlayerDataOperations.GetSkillAnchor(UICharacterSelection.characterSelected.charId, skillPos);
      }
      set
      {
        StoragePlayerDataOperations.SetSkillToAnchor(UICharacterSelection.characterSelected.charId, skillPos, value);
      }
    }

    public UI2DSprite sprIco
    {
      get
      {
        return skillObj.transform.Find("Ico").GetComponent<UI2DSprite>();
      }
    }
    public UI2DSprite sprFrame
    {
      get
      {
        return skillObj.transform.Find("Frame").GetComponent<UI2DSprite>();
      }
    }
    //===============================
    //HIDE

    float lightAlpha; //Подсветка при наведении предмета

    //Objs
    GameObject skillObj;
    int skillPos;

    //Взаимодействие с предметами
    bool isSkillDragNear;

    //===============================
    //AWAKE
    private bool isAwaked = false;
    public void Awake()
    {
      if (isAwaked) return;

      if (anchorList.Count == 0)
      {
        anchorList.Add(this);
        AddElement(-200, 1);
        AddElement(-400, 2);
      }

      objLight.alpha = 0;

      // Created after the clones, so they do not copy it.
      skillObj = NGUITools.AddChild(gameObject, UICharacterSelection.instance.objPrefabSkillElement);
      skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
      skillObj.transform.Find("Frame").SetActiveSafe(false);
      skillObj.transform.Find("Upgrade").SetActiveSafe(false);

      EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, () =>
      {
        // Dragging a filled slot also sets its skill element as the one being dragged. Update
        // checks that element to light the slots, so moving a placed skill highlights them just as
        // a drag from the list does.
        if (skillId < 0)
          UICharacterSelection_SkillElement.draggingElement = null;
        else
        {
          draggedAnchor = this;
          //Для анимации появления выделения при лонгтаче
          if (UICharacterSelection_SkillElement.selectedElement !=
            UICharacterSelection_SkillElement.GetElementWithId(skillId))
          {
            UICharacterSelection_SkillElement.SelectElement(
              UICharacterSelection_SkillElement.GetElementWithId(skillId));
          }
          UICharacterSelection_SkillElement.draggingElement = UICharacterSelection_SkillElement.GetElementWithId(skillId);
        }
      });
      EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, () =>
      {
        // The drop is handled only when the slot held a skill; both drag markers are cleared
        // afterwards.
        if (skillId >= 0) OnCancelDragSkill();
        draggedAnchor = null;
        UICharacterSelection_SkillElement.draggingElement = null;
      });

      EventDelegate.Add(skillObj.transform.Find("Ico").GetComponent<GalvaroSimpleButton>().onClick, () =>
      {
        OnPress();
      });

      name = "SkillAnchor_" + skillPos.ToString();

      isAwaked = true;

      // Only the first slot triggers the redraw, once all three slots exist.
      if (this == anchorList[0])
        UICharacterSelection_SkillElement.TotalUpdate();
    }

    //===============================
    //UPDATE STATE
    void UpdateState()
    {
      // Makes sure the skill element exists if this slot is drawn before Unity wakes it.
      Awake();
      if (skillObj == null)
      {
        Debug.LogError("NULL SKILL OBJ");
        return;
      }
      if (UICharacterSelection.characterSelected == null) return;
      if (!checkLevelRequirement)
      {//ЗАКРЫТО
        objThis.color = Color.gray;
        objLight.gameObject.SetActiveSafe(false);
        labelLevel.gameObject.SetActiveSafe(true);
        labelLevel.text = levelRequire.ToString() + " ур";
        // The stored skill is cleared too, so a locked slot keeps no saved skill.
        skillId = -1;
        skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
        skillObj.transform.Find("Frame").SetActiveSafe(false);
        skillObj.transform.Find("Selected").SetActiveSafe(false);
      }
      else
      {//ОТКРЫТО
        objThis.color = Color.white;
        objLight.gameObject.SetActiveSafe(true); 
        labelLevel.gameObject.SetActiveSafe(false);
        if (skillId < 0)
        {
          skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
          skillObj.transform.Find("Frame").SetActiveSafe(false);
          skillObj.transform.Find("Selected").SetActiveSafe(false);
        }
        else
        {
          skillObj.transform.Find("Frame").SetActiveSafe(true);
          skillObj.transform.Find("Selected").SetActiveSafe(true);
          // The slot mirrors the skill element with the same id: highlight colour by skill level,
          // icon, frame colour and frame visibility. The frame visibility set here overrides the
          // Frame activation above.
          skillObj.transform.Find("Selected").GetComponent<UI2DSprite>().color = 
            ColorCollection.inst.GetSkillLevelColor(UICharacterSelection_SkillElement.GetElementWithId(skillId).skillLevel);

          skillObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D =
            UICharacterSelection_SkillElement.GetElementWithId(skillId).sprIco.sprite2D;

          skillObj.transform.Find("Frame").GetComponent<UIWidget>().color = 
            UICharacterSelection_SkillElement.GetElementWithId(skillId).sprFrame.color;

          skillObj.transform.Find("Frame").gameObject.SetActive(
            UICharacterSelection_SkillElement.GetElementWithId(skillId).sprFrame.gameObject.activeSelf);

        }
      }
    }

    void AddElement(float divY, int pos)
    {
      var newAnchorTr = NGUITools.AddChild(transform.parent.gameObject, gameObject).transform;

      // The clone gets its index before its Awake is called directly, and is placed divY units
      // above this slot; -200 and -400 put the clones 200 and 400 units lower.
      newAnchorTr.GetComponent<UICharacterSelection_SkillAnchor>().skillPos = pos;
      newAnchorTr.GetComponent<UICharacterSelection_SkillAnchor>().Awake();
      newAnchorTr.localPosition = transform.localPosition + Vector3.up * divY;

      anchorList.Add(newAnchorTr.GetComponent<UICharacterSelection_SkillAnchor>());
    }

    void OnPress()
    {
      if(skillId<0)
      {
        AudioManager.Play(AudioList.MenuClickError);
        // Pressing an empty slot explains how to fill it, or which level opens it; the else branch
        // relies on the levelRequire set by the check in the condition.
        if (checkLevelRequirement)
          TooltipManager.instance.SetSpeachText(this.gameObject, "Перенесите сюда умение, которое\nхотите использовать в матче",
            2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65);
        else
          TooltipManager.instance.SetSpeachText(this.gameObject,
          string.Format("Ячейка откроется на {0} уровне",levelRequire.ToString()), 2f,
          TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65);
      }
      else
      {
        // A filled slot passes the press on to the matching skill element.
        UICharacterSelection_SkillElement.GetElementWithId(skillId).OnPress();
      }
    }

    //===============================
    //UPDATE
    void Update()
    {
      // Slots light up only while a skill element is being dragged: the target alpha is 1 near
      // this slot and 0.25 elsewhere, eased toward it by 0.02 per frame.
      if (UICharacterSelection_SkillElement.draggingElement == null) lightAlpha = 0;
      else
      {
        if (IsNearDraggingSkill()) lightAlpha = 1;
        else lightAlpha = 0.25f;
      }

      objLight.alpha = FloatToAmount(lightAlpha, alphaDiv, objLight.alpha);
    }
    bool IsNearDraggingSkill()
    {
      // With no slot being dragged, the drag comes from the skill list and is measured from the
      // element's SkillFramePrefab child; otherwise it is measured from the dragged slot's skill
      // element. The flag is kept for OnCancelDragSkill.
      if(draggedAnchor==null)
        isSkillDragNear = IsNear(UICharacterSelection_SkillElement.draggingElement.transform.Find("SkillFramePrefab"));
      else
        isSkillDragNear = IsNear(draggedAnchor.skillObj.transform);

      return isSkillDragNear;
    }
    bool IsNear(Transform item)
    {
      // Near means the two positions from GetRelativeLocalPosition are no farther apart than
      // nearDistance.
      return Vector3.Distance(UICharacterSelection.GetRelativeLocalPosition(this.transform),
        UICharacterSelection.GetRelativeLocalPosition(item)) <= UICharacterSelection.nearDistance;
    }

  }
}
