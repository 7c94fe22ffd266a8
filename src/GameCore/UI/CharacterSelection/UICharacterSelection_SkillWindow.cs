/*
 * Shows a popup with details of the selected skill and lets the player upgrade it. Init needs a
 * selected skill node, a selected character and a non-negative
 * UICharacterSelection.currentSkillId. It then calls UpdateMainInfo, which fills in lvl and price,
 * before UpdateUpgradeButton reads those two fields, so the order of these calls matters. Upgrade
 * checks again through the selected node's CheckUpgradeError. On failure it shows a shop dialog or
 * a tooltip; on success it writes the upgrade to storage, refreshes the main character forms and
 * hides the popup.
 */
using GameCore.Common.AudioSystem;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using Galvaro;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.CharacterSelection
{
    public class UICharacterSelection_SkillWindow: MonoBehaviour
    {
        public UILabel labelTitle;
        public UILabel labelLevel;
        public UILabel labelDescription;
        public UILabel labelPrice;
        public UILabel labelBuy;
        public GameObject panel;
        public UI2DSprite sprIco;
        public GalvaroSimpleButton btnUpgrade;
        public GalvaroSimpleButton btnClose;
        public GalvaroSimpleButton btnCloseBackGround;
        public GalvaroPopupAnimator popup;

        public Color colorGray;
        public Color colorGreen;

        int price;
        int lvl;
        string skillName;
        string skillDescr;
        int skillId;

        public static UICharacterSelection_SkillWindow instance
        {
            get
            {
                // Not cached: the component is fetched from the character selection screen's
                // object on each access.
                return UICharacterSelection.instance.GetComponent<UICharacterSelection_SkillWindow>();
            }
        }

        private void Awake()
        {
            EventDelegate.Add(btnUpgrade.onClick, delegate ()
                        {
                            Upgrade();
                        });
                        EventDelegate.Add(btnClose.onClick, delegate ()
                        {
                            AudioManager.Play(AudioList.MenuClick);
                            Close();
                        });
                        EventDelegate.Add(btnCloseBackGround.onClick, delegate ()
                        {
                            AudioManager.Play(AudioList.MenuClick);
                            Close();
                        });
        }

        int charId
        {
            get
            {
                if (UICharacterSelection.characterSelected == null)
                {
                    // -1 stands for "no character selected".
                    return -1;
                }
                return UICharacterSelection.characterSelected.charId;
            }
        }

        public void Init()
        {
            if (UICharacterSelection_SkillElement.selectedElement == null)
            {
                return;
            }
            if (UICharacterSelection.characterSelected == null)
            {
                return;
            }

            // The skill shown comes from currentSkillId, while Upgrade acts on
            // selectedElement.skillID.
            skillId = UICharacterSelection.currentSkillId;
            if (skillId < 0)
            {
                return;
            }

            UpdateMainInfo();
            UpdateUpgradeButton();
            panel.SetActiveSafe(true);
        }

        void Close()
        {
            AudioManager.Play(AudioList.MenuClick);
            popup.Hide();
        }

        void Upgrade()
        {
            // Passes ignoreSkillCost = false, so points are checked here, unlike the button
            // shading in the skill element's TotalUpdate.
            var text = UICharacterSelection_SkillElement.selectedElement.CheckUpgradeError(false);
            if (text!=null)
            {
                AudioManager.Play(AudioList.MenuClickError);
                // A lack of points offers a dialog with a shortcut to the shop's skill section;
                // any other failure shows its message in a bubble above the button.
                if(UICharacterSelection_SkillElement.selectedElement.isNoPointsError)
                {
                    UIDialogs_Standart.inst.InitDialog("Недостаточно очков мастерства", 
                        "Но вы можете повысить уровень персонажа и получить дополнительные очки мастерства в магазине.", 
                        "Магазин", 
                        UIShopNew.instance.OpenSkillFolderForce, 
                        "Назад", null);
                }
                else
                {
                    TooltipManager.instance.SetSpeachText(this.btnUpgrade.gameObject, text, 2, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 50);
                }
                return;
            }

            AudioManager.Play(AudioList.SkillUpgrade);
            int skillId = UICharacterSelection_SkillElement.selectedElement.skillID;

            // Storage changes before UpdateMainForms runs, so the refreshed forms show the new
            // level.
            StoragePlayerDataOperations.SkillUpgrade(charId, skillId);

            UICharacterSelection.UpdateMainForms();

            popup.Hide();
        }

        void UpdateUpgradeButton()
        {
            bool isUpgradeDisabled = false;
            // Level 3 is the maximum, so the price label is hidden and the button is drawn at half
            // alpha.
            if (lvl >= 3)
            {
                labelBuy.text = "MAX";
                labelPrice.gameObject.SetActiveSafe(false);
                btnUpgrade.GetComponent<UIWidget>().alpha = 0.5f;
                isUpgradeDisabled = true;

            }
            else
            {
                // Level 0 means the skill is not yet learned, so the label offers to unlock it
                // rather than to upgrade it.
                if(lvl==0)
                {
                    labelBuy.text = "Открыть за ";
                }
                else
                {
                    labelBuy.text = "Улучшить за ";
                }
                
                labelPrice.text = price.ToString();
                labelPrice.gameObject.SetActiveSafe(true);
                btnUpgrade.GetComponent<UIWidget>().alpha = 1;
                // Forces a layout pass after the label text and price change, so the positioner
                // works from the new text sizes.
                labelBuy.transform.parent.GetComponent<GalvaroWidgetPositioner>().ForceUpdate();

                var t = UICharacterSelection_SkillElement.selectedElement.CheckUpgradeError(false);

                if (t != null)
                {
                    isUpgradeDisabled = true;
                }
            }
            Shader localShader = ResourceCollection.ShadersCollection.inst.shaderColored;
            Color localColor = this.colorGreen;
            if(isUpgradeDisabled)
            {
                localShader = ResourceCollection.ShadersCollection.inst.shaderGray;
                localColor = this.colorGray;
            }
            // Recolours the whole button subtree: gray shader and gray labels when disabled,
            // coloured shader and green labels otherwise.
            UpdateChildsShader(localShader, localColor, btnUpgrade.transform);
        }

        void UpdateChildsShader(Shader sh, Color c, Transform tr)
        {
            var spr = tr.GetComponent<UI2DSprite>();
            if (spr != null)
            {
                spr.shader = sh;
            }
            var lbl = tr.GetComponent<UILabel>();
            if (lbl != null)
            {
                lbl.color = c;
            }

            // Depth-first over every descendant, so nested sprites and labels of any depth are
            // updated.
            foreach (Transform el in tr)
            {
                UpdateChildsShader(sh, c, el);
            }
        }

        void UpdateMainInfo()
        {
            lvl = StoragePlayerDataOperations.GetSkillLevel(charId, skillId);
            skillName = GameCore.Data.CharactersStorage.GetSkill(charId, skillId).GetNameWithLevel(lvl);

            var skillItem = Data.CharactersStorage.GetSkill(charId, skillId);
            // The text uses NGUI colour markup and starts by pushing a gray colour.
            skillDescr = "[B7B7B7FF]" + skillItem.GetDescriptionDialog();

            // Adds a full stop when the description lacks one, so the active or passive sentence
            // reads as a new sentence.
            if (skillDescr[skillDescr.Length - 1] != '.')
            {
                skillDescr += ".";
            }

            if(skillItem.isActive)
            {
                skillDescr += " Активное умение.";
            }
            else
            {
                skillDescr += " Пассивное умение.";
            }

            skillDescr += "\n";
            for (int i = 0; i < 3; i++)
            {
                if (i + 1 == lvl)
                {
                    skillDescr += "[-]";
                }

                skillDescr += "\n" +
                    string.Format("{0} уровень - {1}", 
                    i + 1, GameCore.Data.CharactersStorage.GetSkill(charId, skillId).GetDescriptionForLevel(i + 1));

                if (i + 1 == lvl)
                {
                    skillDescr += "[B7B7B7FF]";
                }
            }

            // Matches the cost rule in CheckUpgradeError: the next level costs level + 1 points,
            // so an unlearned skill costs 1.
            price = lvl + 1;

            labelTitle.text = skillName;
            labelDescription.text = skillDescr;

            ResourceCollection.MainResourcesCollection.GetSkill_Icon(GameCore.Data.CharactersStorage.GetSkill(charId, skillId).id, lvl, sprIco);
        }
    }
}
