/*
 * Runs one node of a character's skill tree on the selection screen. A static registry,
 * listOfElements, holds the nodes after they are set up, and the static selectedElement and
 * draggingElement are shared by all of them. SelectElement sets the selection and calls
 * TotalUpdate. TotalUpdate redraws each node that belongs to the currently selected character,
 * refreshes the description and the upgrade button shader, and then updates the slot anchors.
 * InitByChar must run before a node is usable: it finds the node's parent skills, collects its
 * arrow sprites, builds the frame prefab and hooks up clicks and drags. CheckUpgradeError holds
 * the upgrade rules, which both the node visuals and the button use.
 */
using GameCore.Common.AudioSystem;
using GameCore.Data;
using Galvaro;
using Galvaro.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_SkillElement : MonoBehaviour
    {
        private static Color colorFrameGreen = new Color(0.28235295f, 0.3529412f, 0.21960784f);
        /// <summary>
        /// Shared by every node: the node shown as selected, and the node whose icon is being
        /// dragged into a slot.
        /// </summary>
        public static UICharacterSelection_SkillElement selectedElement = null;
        public static UICharacterSelection_SkillElement draggingElement = null;
        public int skillID;
        [NonSerialized]
        List<UICharacterSelection_SkillElement> listOfParents = new List<UICharacterSelection_SkillElement>();
        [NonSerialized]
        List<UI2DSprite> listOfLines = new List<UI2DSprite>();
        bool isInited = false;
        int charId;
        public int skillLevel
        {
            get
            {
                // Reads storage on every access, keyed by the currently selected character rather
                // than this node's charId, so the value follows whatever character is on screen.
                return StoragePlayerDataOperations.GetSkillLevel(
                    UICharacterSelection.characterSelected.charId, skillID);
            }
        }

        public UI2DSprite sprIco
        {
            get
            {
                // Looked up by path on each access; it only resolves after PrepareSkillPrefab has
                // added the frame prefab under this node.
                return
                    transform.Find("SkillFramePrefab/Ico").GetComponent<UI2DSprite>();
            }
        }

        public UI2DSprite sprFrame
        {
            get
            {
                return
                    transform.Find("SkillFramePrefab/Frame").GetComponent<UI2DSprite>();
            }
        }

        /// <summary>
        /// Written by CheckUpgradeError as a side result, so callers read it right after calling
        /// that method.
        /// </summary>
        public bool isNoPointsError;

        static List<UICharacterSelection_SkillElement> listOfElements =
            new List<UICharacterSelection_SkillElement>();

        public static void SelectElement(UICharacterSelection_SkillElement item)
        {
            selectedElement = item;
            if (item != null && !listOfElements.Contains(item))
            {
                listOfElements.Add(item);
            }

            TotalUpdate();
        }

        public static void TotalUpdate()
        {
            foreach(var el in listOfElements)
            {
                if(el.CheckChar())
                {
                    // Nodes of other characters stay registered but are skipped, so only the
                    // visible tree is redrawn.
                    el.UpdateState(el == selectedElement);
                }
            }

            UICharacterSelection.instance.PrepareSkillDescription();

            // Passes ignoreSkillCost = true, so the button looks active even when the player lacks
            // points; the cost is checked again when the button is used.
            if (selectedElement==null || selectedElement.CheckUpgradeError(true)!=null)
            {
                UICharacterSelection.instance.
                    btnSkillUpgrade.gameObject.GetComponent<UI2DSprite>().shader=
                    UICharacterSelection.instance.shaderGray;
            }
            else
            {
                UICharacterSelection.instance.
                    btnSkillUpgrade.gameObject.GetComponent<UI2DSprite>().shader =
                    UICharacterSelection.instance.shaderColored;
            }

            UICharacterSelection_SkillAnchor.TotalUpdate();
        }

        public static UICharacterSelection_SkillElement GetElementWithId(int id)
        {
            foreach(var el in listOfElements)
            {
                if(el.CheckChar() && el.skillID==id)
                {
                    return el;
                }
            }
            // With no match, this falls back to the first registered node, which may belong to
            // another character; an empty registry makes this index throw.
            return listOfElements[0];
        }

        bool CheckChar()
        {
            return this.charId == UICharacterSelection.characterSelected.charId;
        }

        public void InitByChar(int charIdValue)
        {
            // The one-time setup is guarded, but the SelectElement(null) at the end runs on every
            // call and clears the shared selection.
            if (!isInited)
            {
                isInited = true;
                this.charId = charIdValue;

                listOfParents.Clear();
                foreach(Transform tr in this.transform.parent)
                {
                    // Parents are searched only among sibling transforms; storage decides which
                    // siblings count as parents of this skill.
                    if (tr != this.transform)
                    {
                        var item = tr.GetComponent<UICharacterSelection_SkillElement>();
                        if(item==null)
                        {
                            continue;
                        }

                        if (StoragePlayerDataOperations.CheckSkillParent(charId, skillID, tr.GetComponent<UICharacterSelection_SkillElement>().skillID))
                        {
                            listOfParents.Add(tr.GetComponent<UICharacterSelection_SkillElement>());
                        }
                    }
                }

                foreach(Transform el in this.transform)
                {
                    // Any child whose name contains "Arrow" is treated as a connecting line and
                    // recoloured by UpdateLineState.
                    if(el.name.IndexOf("Arrow")>=0)
                    {
                        listOfLines.Add(el.GetComponent<UI2DSprite>());
                    }
                }

                // Must come before UpdateState, because sprIco, sprFrame and the Upgrade and
                // Selected markers are found inside the frame prefab this adds.
                PrepareSkillPrefab();

                UpdateState(false);

                if(!listOfElements.Contains(this))
                {
                    listOfElements.Add(this);
                }

                // Starting a drag also selects the node, so the description matches the skill
                // being dragged; ending a drag lets the anchors cancel any pending drop and clears
                // draggingElement.
                EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragStart, delegate ()
                    {
                        if(selectedElement!=this)
                        {
                            SelectElement(this);
                        }
                        draggingElement = this;
                    });

                EventDelegate.Add(sprIco.GetComponent<Galvaro_SimpleDragObject>().onDragEnd, delegate ()
                {
                    UICharacterSelection_SkillAnchor.OnCancelDragSkill();
                    draggingElement = null;
                });
            }
            SelectElement(null);
        }

        void PrepareSkillPrefab()
        {
            NGUITools.AddChild(this.gameObject,
                UICharacterSelection.instance.objPrefabSkillElement);
            ResourceCollection.MainResourcesCollection.
                GetSkill_Icon(UICharacterSelection.characterSelected.charId,
                skillID, 0, sprIco);

            EventDelegate.Add(this.sprIco.GetComponent<GalvaroSimpleButton>().onClick, delegate ()
            {
                OnPress();
            });
        }

        public void OnPress()
        {
            AudioManager.Play(AudioList.MenuClick);

            if(selectedElement!=this)
            {
                SelectElement(this);
            }
        }

        /// <returns>If null - can upgrade</returns>
        public string CheckUpgradeError(bool ignoreSkillCost)
        {
            isNoPointsError = false;

            // Level 3 is the cap, so levels run from 0 (not learned) to 3.
            if (skillLevel >= 3)
            {
                return "Умение уже имеет максимальный уровень";
            }

            bool isAllParentsResearched = true;
            if (listOfParents.Count > 0)
            {
                isAllParentsResearched = true;

                foreach (var parent in listOfParents)
                {
                    // Each parent must be strictly above this skill's current level. Example: this
                    // skill at level 1 and a parent at level 1 blocks the upgrade, and the message
                    // asks for level 2.
                    if (parent.skillLevel <= this.skillLevel)
                    {
                        isAllParentsResearched = false;
                        break;
                    }
                }
            }

            if (!isAllParentsResearched)
            {
                //Нельзя прокачать, пока не прокачаешь отростки
                return "Улучшите все предыдущие умения до уровня " + (this.skillLevel + 1).ToString();
            }

            int leftoverResearches = StoragePlayerDataOperations.GetSkillPoint(UICharacterSelection.characterSelected.charId);

            // The next level costs current level + 1 points. Example: going from level 2 to 3
            // needs 3 points, so 2 leftover points fail here.
            if (!ignoreSkillCost && leftoverResearches < this.skillLevel + 1)
            {
                //Сообщить игроку, что ему не хватает очков для улучшения
                this.isNoPointsError = true;

                return "Недостаточно очков мастерства";
            }
            
            return null;
        }

        void UpdateState(bool isSelected)
        {
            if(isSelected)
            {
                ReactiveUI.SetActiveSafe(this.sprFrame.gameObject, true);
                this.sprFrame.color= Color.white;
            }
            else
            {
                ReactiveUI.SetActiveSafe(this.sprFrame.gameObject, false);
            }
            // Called with ignoreSkillCost = false, so the upgrade marker appears only when the
            // player can afford the upgrade right now.
            this.transform.Find("SkillFramePrefab/Upgrade").gameObject.SetActiveSafe(CheckUpgradeError(false) == null);
            // Skills not yet learned (level 0) cannot be dragged, which keeps them out of the
            // skill slots.
            if (skillLevel <= 0)
            {
                this.sprIco.GetComponent<UIDragObject>().enabled = false;
                this.sprIco.GetComponent<Galvaro_SimpleDragObject>().enabled = false;
            }
            else
            {
                this.sprIco.GetComponent<UIDragObject>().enabled = true;
                this.sprIco.GetComponent<Galvaro_SimpleDragObject>().enabled=true;
            }

            ResourceCollection.MainResourcesCollection.
                GetSkill_Icon(UICharacterSelection.characterSelected.charId, skillID, skillLevel, sprIco);
            if(skillLevel<=0)
            {
                sprIco.shader = UICharacterSelection.instance.shaderGray;
                
            }
            else
            {
                sprIco.shader = UICharacterSelection.instance.shaderColored;
            }
            
            bool isInSlots = false;
            // Checks the character's three skill slots; the Selected marker shows when this skill
            // sits in any of them and is tinted by the skill's level.
            for(int i=0; i<3; i++)
            {
                if(StoragePlayerData.inst.dictionaryCharacters[UICharacterSelection.characterSelected.charId].skillSlots[i]==this.skillID)
                {
                    isInSlots = true;
                    break;
                }
            }

            ReactiveUI.SetActiveSafe(this.transform.Find("SkillFramePrefab/Selected").gameObject, isInSlots);
            this.transform.Find("SkillFramePrefab/Selected").GetComponent<UI2DSprite>().color=
                ResourceCollection.ColorCollection.inst.GetSkillLevelColor(skillLevel);

            UpdateLineState();
        }

        void UpdateLineState()
        {
            bool isActive = skillLevel > 0;
            foreach(UI2DSprite el in listOfLines)
            {
                if(isActive)
                {
                    // Learned skills get green arrows for characters listed in charactersSurvivals
                    // and red arrows for the rest; unlearned skills get gray arrows.
                    if(CharactersStorage.charactersSurvivals.Contains(UICharacterSelection.characterSelected.charId))
                    {
                        el.color = ResourceCollection.ColorCollection.inst.colorArrowGreen;
                    }
                    else
                    {
                        el.color = ResourceCollection.ColorCollection.inst.colorArrowRed;
                    }
                }
                else
                {
                    el.color = ResourceCollection.ColorCollection.inst.colorArrowGray;
                }

                // The depth is set again on every refresh, which fixes the arrows' draw order
                // among the tree's widgets.
                el.depth = 195;
            }
        }
    }
}
