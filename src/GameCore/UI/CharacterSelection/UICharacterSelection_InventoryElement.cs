/*
 * Each component is one inventory slot on the character selection screen; it draws the item stored
 * at its slot number and handles selection and drag-and-drop. All initialised slots are kept in a
 * static list so the static methods can redraw or search them, and static fields hold the selected
 * slot and the slot being dragged. At drag end, OnCancelDragItem swaps two slots, takes an item
 * back from a dragged UICharacterSelection_ItemAnchor, or passes the drop to the anchor class,
 * then redraws both sides. Item data always comes from StoragePlayerDataOperations by slot number;
 * the component holds no item state of its own.
 */
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using ResourceCollection;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_InventoryElement: MonoBehaviour
    {
        public const float distanceToReplaceItem = 75;
        /// <summary>
        /// Set only between drag start and drag end of an inventory icon; OnCancelDragItem reads
        /// it, so the drag-end handler clears it only afterwards.
        /// </summary>
        public static UICharacterSelection_InventoryElement draggingElement;
        private static UICharacterSelection_InventoryElement selectedElement;

        private int num;
        private GameObject objItem;
        private bool isInited;

        /// <summary>
        /// These look up children of the spawned item prefab on every access, so they need objItem,
        /// which exists only after InitByNum.
        /// </summary>
        public UI2DSprite sprIco{get{return objItem.transform.Find("Ico").GetComponent<UI2DSprite>();}}
        public UI2DSprite sprFrame{get{return objItem.transform.Find("Frame").GetComponent<UI2DSprite>();}}
        public UI2DSprite sprProgress{get{return objItem.transform.Find("ProgressBar").GetComponent<UI2DSprite>();}}

        public string itemInPos{get{return StoragePlayerDataOperations.GetInventoryItem_Id(num);}}
        public int getPosNum{get{return num;}}

        private static List<UICharacterSelection_InventoryElement> listOfElements = new List<UICharacterSelection_InventoryElement>();

        public static void UpdateInventory()
        {
            foreach(var a in listOfElements)
            {
                a.UpdateFrame();
            }
        }

        public static void OnCancelDragItem()
        {
            bool isDropToInventory = false;

            // The first slot close enough to the dragged icon wins, and the dragged slot itself is
            // skipped so an item is not dropped onto its own slot.
            foreach(var el in listOfElements)
            {
                //если переносим из инвентаря в инвентарь
                if(draggingElement != null)
                {
                    if(el == draggingElement)
                    {
                        continue;
                    }

                    if(UICharacterSelection.ChecknearDistance(el.transform, draggingElement.objItem.transform))
                    {
                        isDropToInventory = true;
                        StoragePlayerDataOperations.SwitchItem(el.num, draggingElement.num);
                        SelectElement(el);
                        AudioManager.Play(AudioList.ItemDrop);
                        break;
                    }
                }
                else
                //возврат предмета из анкора
                if(UICharacterSelection_ItemAnchor.draggedAnchor != null &&
                   UICharacterSelection.ChecknearDistance(el.transform, UICharacterSelection_ItemAnchor.draggedAnchor.sprIco.transform))
                {
                    isDropToInventory = true;
                    // Moves the item at the dragged anchor's position on the selected character
                    // into slot el.num.
                    StoragePlayerDataOperations.ReturnItemFromAnchor(UICharacterSelection.characterSelected.charId, UICharacterSelection_ItemAnchor.draggedAnchor.posNum, el.num);
                    SelectElement(el);
                    AudioManager.Play(AudioList.ItemDrop);
                    break;
                }
            }

            // No slot was close enough, so the drop is handed to the anchor class.
            if(!isDropToInventory)
            {
                UICharacterSelection_ItemAnchor.OnCancelDragItem();
            }

            // Both sides are redrawn after every drop, whichever branch ran.
            UpdateInventory();
            UICharacterSelection_ItemAnchor.TotalUpdate();
        }

        public static void SelectElement(UICharacterSelection_InventoryElement element)
        {
            selectedElement = element;
            UpdateInventory();
            // A non-null selection here also resets the anchor side's selection through its
            // SelectElement(null); clearing this side with null leaves the anchor side alone.
            if(element != null)
            {
                UICharacterSelection_ItemAnchor.SelectElement(null);
            }
        }

        public void InitByNum(int numValue)
        {
            // The first call wires everything and fixes num, and later calls only redraw, so a
            // slot's number cannot change afterwards.
            if(!isInited)
            {
                isInited = true;
                num = numValue;
                gameObject.name = "InventoryElement_" + num.ToString();
                objItem = NGUITools.AddChild(gameObject, UICharacterSelection.instance.objPrefabItemElement);

                if(!listOfElements.Contains(this))
                {
                    listOfElements.Add(this);
                }

                // Selection happens before draggingElement is set. At drag end OnCancelDragItem
                // must still see draggingElement pointing here, which is why it is cleared after
                // the call.
                EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, () => {
                    SelectElement(this);
                    draggingElement = this;
                });

                EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, () => {
                    OnCancelDragItem();
                    draggingElement = null;
                });

                EventDelegate.Add(sprIco.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onClick, () => {
                    AudioManager.Play(AudioList.MenuClick);
                });

                // Pressing an already selected slot does nothing, which avoids redrawing every
                // slot.
                EventDelegate.Add(sprIco.GetComponent<Galvaro.Tools.GalvaroSimpleButton>().onPress, () => {
                    if(selectedElement != this)
                    {
                        SelectElement(this);
                    }
                });
            }
            UpdateFrame();
        }

        public void UpdateFrame()
        {
            string itemId = StoragePlayerDataOperations.GetInventoryItem_Id(num);
            float usefull = StoragePlayerDataOperations.GetInventoryItem_Usefull(num);
            int cnt = StoragePlayerDataOperations.GetInventoryItem_Count(num);

            // A slot with a count of zero or less is drawn as empty even if an id is stored.
            if(cnt <= 0)
            {
                itemId = null;
            }

            ReactiveUI.SetActiveSafe(objItem, !string.IsNullOrEmpty(itemId));
            ReactiveUI.SetActiveSafe(objItem.transform.Find("CounterBg"), cnt > 1);
            ReactiveUI.SetActiveSafe(objItem.transform.Find("CounterLabel"), cnt > 1);
            // The Frame child is hidden first and, for a filled slot, shown again only on the
            // selected slot; empty slots keep it hidden.
            ReactiveUI.SetActiveSafe(sprFrame.gameObject, false);

            if(string.IsNullOrEmpty(itemId))
            {
                sprProgress.gameObject.SetActive(false);
                return;
            }

            sprIco.sprite2D = MainResourcesCollection.GetItem_Icon(itemId);
            objItem.transform.Find("BG").GetComponent<UI2DSprite>().color = MainResourcesCollection.GetItem_Color(itemId);
            objItem.transform.Find("CounterLabel").GetComponent<UILabel>().text = cnt.ToString();
            ReactiveUI.SetActiveSafe(objItem.transform.Find("Frame"), this == selectedElement);

            sprIco.GetComponent<GalvaroLongPress>().itemTag = itemId;

            // The progress bar appears only for items that
            // CharactersStorage.CheckItemUsefullProgress accepts, and is filled to the slot's
            // usefulness value.
            sprProgress.gameObject.SetActive(CharactersStorage.CheckItemUsefullProgress(itemId));
            sprProgress.fillAmount = usefull;
        }
    }
}
