/*
 * Runs the item slots of the character selection screen: putting items in, swapping them and
 * taking them out by dragging, plus the slot highlight and the selection frame. The first slot to
 * wake clones itself into two more, and all slots share a static list, the slot being dragged and
 * the selected slot. Each slot shows an item element whose icon carries a drag helper. Every drop
 * ends in OnCancelDragItem, which writes the change to the player's storage and redraws all slots
 * and the inventory. Each frame, Update records whether a dragged item is near, and the drop reads
 * that flag.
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
  public class UICharacterSelection_ItemAnchor : MonoBehaviour
  {
    //===============================
    //Static
    public static List<UICharacterSelection_ItemAnchor> anchorList = new List<UICharacterSelection_ItemAnchor>();
    static UICharacterSelection_ItemAnchor selectedElement;
    public static UICharacterSelection_ItemAnchor draggedAnchor = null;

    //===============================
    //STATIC FUNCS
    public static void OnCancelDragItem()
    {
      // Handles a drop. The first slot whose near flag was set by its last Update takes the item:
      // straight from the inventory if an inventory element is being dragged, otherwise by
      // swapping with the dragged slot.
      bool anchorMatch = false;
      UICharacterSelection_InventoryElement.SelectElement(null);
      foreach (var itm in anchorList)
      {
        if (itm.isItemDragNear)
        {
          anchorMatch = true;
          AudioManager.Play(AudioList.ItemDrop);

          int elementPos = -1;
          if (UICharacterSelection_InventoryElement.draggingElement != null)
          {
            elementPos = UICharacterSelection_InventoryElement.draggingElement.getPosNum;
            //Если не обозначения - просто ставим предмет в ячейку
            //(элемент предмета исчезает из инфентаря при взятии его за объект обозначателя
            StoragePlayerDataOperations.SetItemToAnchor(UICharacterSelection.characterSelected.charId, itm.itemPos, elementPos);
            SelectElement(itm);
          }
          else
          {
            //Если ставим предмет из другого обозначателя - меняем их местами
            StoragePlayerDataOperations.SwitchItemsBetweenAnchors(UICharacterSelection.characterSelected.charId, draggedAnchor.itemPos, itm.itemPos);
            SelectElement(itm);
          }
          break;
        }
      }
      if (!anchorMatch)
      {
        AudioManager.Play(AudioList.MenuClickError);
        // A slot dragged onto no slot gives its item back to the inventory; an inventory item
        // dropped nowhere changes nothing in storage.
        if (draggedAnchor != null)
        {
          //Бросили предмет в пустое место - возвращение предмета в инвентарь без трат
          StoragePlayerDataOperations.ReturnItemFromAnchor(UICharacterSelection.characterSelected.charId, draggedAnchor.itemPos);
        }
        selectedElement = null;
      }
      TotalUpdate();
      UICharacterSelection_InventoryElement.UpdateInventory();
    }

    //TOTAL
    public static void TotalReset()
    {
      // Each slot's item id and value are read before the slot is emptied with -1, then both are
      // added back to the inventory.
      foreach (var itm in anchorList)
      {
        string prevItemId =
          StoragePlayerDataOperations.GetItemAnchor(UICharacterSelection.characterSelected.charId, itm.itemPos);
        float prevItemVal =
          StoragePlayerDataOperations.GetItemAnchor_Usefull(UICharacterSelection.characterSelected.charId, itm.itemPos);

        StoragePlayerDataOperations.SetItemToAnchor(UICharacterSelection.characterSelected.charId, itm.itemPos, -1);

        StoragePlayerDataOperations.AddInventoryItem(prevItemId, prevItemVal);
      }
      TotalUpdate();
    }

    public static void TotalUpdate()
    {
      foreach (var itm in anchorList)
        itm.UpdateState();

    }

    public static void SelectElement(UICharacterSelection_ItemAnchor element)
    {
      // Only one selection exists across slots and inventory: choosing a slot clears the inventory
      // selection, while passing null only clears the slot selection and redraws the frames.
      selectedElement = element;
      TotalUpdate();
      if (element != null)
      {
        UICharacterSelection_InventoryElement.SelectElement(null);
      }
    }

    //===============================
    //OBJ
    public UI2DSprite sprIco
    {
      get
      {
        // The child is looked up on each access, so these properties need itemObj, which Awake
        // creates.
        return itemObj.transform.Find("Ico").GetComponent<UI2DSprite>();
      }
    }
    public UI2DSprite sprFrame
    {
      get
      {
        return itemObj.transform.Find("Frame").GetComponent<UI2DSprite>();
      }
    }
    public UI2DSprite sprProgress
    {
      get
      {
        return itemObj.transform.Find("ProgressBar").GetComponent<UI2DSprite>();
      }
    }

    //===============================
    //OBJ

    public UIWidget objLight;

    //===============================
    //PUBLIC
    public string itemId
    {
      get
      {
        // Read from storage on each access for the current character; a null or empty value means
        // the slot is empty.
        return StoragePlayerDataOperations.GetItemAnchor(UICharacterSelection.characterSelected.charId, itemPos);
      }
    }
    public int posNum { get { return itemPos; } }

    //===============================
    //HIDE

    float lightAlpha; //Подсветка при наведении предмета

    /// <summary>
    /// The highlight alpha moves by this amount per frame, so fading from 0 to 1 takes 50 frames.
    /// </summary>
    const float alphaDiv = 0.02f; //Для уменьшения прозрачности при окончании наведения

    //Objs
    GameObject itemObj;
    /// <summary>
    /// Slot index in storage: 0 for the first slot, 1 and 2 for the clones made in Awake.
    /// </summary>
    int itemPos;


    //Взаимодействие с предметами
    bool isItemDragNear;

    //===============================
    //AWAKE
    private bool isAwaked = false;

    public void Awake()
    {
      // UpdateState and AddElement call Awake directly, so it can run more than once; the flag
      // turns later calls into no-ops.
      if (isAwaked) return;

      // The first slot is listed before the clones are made, so a clone that wakes while the list
      // is non-empty does not clone itself again.
      if (anchorList.Count == 0)
      {
        anchorList.Add(this);
        AddElement(-200, 1);
        AddElement(-400, 2);
      }

      objLight.alpha = 0;

      // The item element is added only after cloning, so the clones do not copy it and each one
      // builds its own.
      itemObj = NGUITools.AddChild(gameObject, UICharacterSelection.instance.objPrefabItemElement);
      itemObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
      itemObj.transform.Find("Frame").SetActiveSafe(false);
      itemObj.transform.Find("CounterBg").SetActiveSafe(false);
      itemObj.transform.Find("CounterLabel").SetActiveSafe(false);
      itemObj.transform.Find("BG").SetActiveSafe(false);//Подготавливаем объект к переносу
      // Dragging an empty slot starts no item drag; dragging a filled one selects it and marks it
      // as the dragged slot.
      EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, () =>
      {
        if (string.IsNullOrEmpty(itemId))
          UICharacterSelection_SkillElement.draggingElement = null;
        else
        {
          SelectElement(this);

          draggedAnchor = this;
        }
      });
      EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, () =>
      {
        LocalCancelDrag();
      });

      EventDelegate.Add(itemObj.transform.Find("Ico").GetComponent<GalvaroSimpleButton>().onPress, () =>
      {
        OnPressItem();
      });
      EventDelegate.Add(itemObj.transform.Find("Ico").GetComponent<GalvaroSimpleButton>().onClick, () =>
      {
        OnClickItem();
      });

      name = "ItemAnchor_" + itemPos.ToString();

      isAwaked = true;

      // Only the first slot redraws, and only after both clones exist, so the whole set is drawn
      // once.
      if (this == anchorList[0])
        TotalUpdate();
    }
    private void LocalCancelDrag()
    {
      if (!string.IsNullOrEmpty(itemId))
        UICharacterSelection_InventoryElement.OnCancelDragItem();

      // Cleared after the drop call, so during that call draggedAnchor still names this slot.
      draggedAnchor = null;
    }
    //===============================
    //UPDATE STATE
    void UpdateState()
    {
      // Makes sure the item element exists even if this slot is refreshed before Unity has woken
      // it.
      Awake();
      if (itemObj == null) return;

      string itemId =
        StoragePlayerDataOperations.GetItemAnchor(UICharacterSelection.characterSelected.charId, itemPos);
      float itemVal =
        StoragePlayerDataOperations.GetItemAnchor_Usefull(UICharacterSelection.characterSelected.charId, itemPos);

      if (string.IsNullOrEmpty(itemId))
      {
        itemObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D = null;
        itemObj.transform.Find("BG").SetActiveSafe(false);
        sprProgress.gameObject.SetActive(false);
      }
      else
      {
        itemObj.transform.Find("Ico").GetComponent<UI2DSprite>().sprite2D =
          MainResourcesCollection.GetItem_Icon(itemId, false);
        itemObj.transform.Find("BG").SetActiveSafe(true);
        itemObj.transform.Find("BG").GetComponent<UI2DSprite>().color =
          ResourceCollection.MainResourcesCollection.GetItem_Color(itemId);

        // The progress bar shows only for items that track a usefulness value, and its fill is the
        // stored value.
        sprProgress.gameObject.SetActive(CharactersStorage.CheckItemUsefullProgress(itemId));
        sprProgress.fillAmount = itemVal;
      }

      itemObj.transform.Find("Frame").SetActiveSafe(selectedElement == this);

      // The long-press helper gets the current id, which is empty for an empty slot.
      sprIco.GetComponent<Galvaro.Tools.GalvaroLongPress>().itemTag = itemId;
    }
    void AddElement(float divY, int pos)
    {
      // Clones this slot as a sibling and sets its index before calling its Awake. It then places
      // the clone divY units above this slot, so -200 and -400 put the clones 200 and 400 units
      // lower.
      var newAnchorTr = NGUITools.AddChild(transform.parent.gameObject, gameObject).transform;

      newAnchorTr.GetComponent<UICharacterSelection_ItemAnchor>().itemPos = pos;
      newAnchorTr.GetComponent<UICharacterSelection_ItemAnchor>().Awake();

      newAnchorTr.localPosition = transform.localPosition + Vector3.up * divY;

      anchorList.Add(newAnchorTr.GetComponent<UICharacterSelection_ItemAnchor>());

      // If the clone woke while it was being created, its name was built from index 0, so it is
      // named again here.
      newAnchorTr.gameObject.name = "ItemAnchor_" + pos.ToString();
    }

    void OnPressItem()
    {
      if (!string.IsNullOrEmpty(itemId))
      {
        // Pressing a filled slot selects it; pressing the slot that is already selected leaves it
        // as it is.
        if (selectedElement != this)
          SelectElement(this);
      }
    }

    void OnClickItem()
    {
      if (string.IsNullOrEmpty(itemId))
      {
        AudioManager.Play(AudioList.MenuClickError);
        TooltipManager.instance.SetSpeachText(this.gameObject, "Перенесите сюда предмет, который\nхотите использовать в матче",
          2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 65f);
      }
      else
      {
        AudioManager.Play(AudioList.MenuClick);
      }

    }

    //===============================
    //UPDATE
    void Update()
    {
      // Target alpha is 0 when no drag is under way, 1 when the dragged item is near this slot and
      // 0.25 otherwise; the light then moves 0.02 per frame toward it.
      if (UICharacterSelection_InventoryElement.draggingElement == null && draggedAnchor == null)
        lightAlpha = 0;
      else
      {
        if (IsNearDraggingItem()) lightAlpha = 1;
        else lightAlpha = 0.25f;
      }

      objLight.alpha = UICharacterSelection_SkillAnchor.FloatToAmount(lightAlpha, alphaDiv, objLight.alpha);
    }

    bool IsNearDraggingItem()
    {
      // The near flag is stored as well as returned because OnCancelDragItem reads it on drop. An
      // inventory drag is measured from the element's first child, and a slot drag from the slot's
      // item element.
      if (UICharacterSelection_InventoryElement.draggingElement != null)
        isItemDragNear = IsNear(UICharacterSelection_InventoryElement.draggingElement.transform.GetChild(0));

      else if (draggedAnchor != null)
        isItemDragNear = IsNear(draggedAnchor.itemObj.transform);
      else
        isItemDragNear = false;

      return isItemDragNear;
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
