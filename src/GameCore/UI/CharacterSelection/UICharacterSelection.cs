/*
 * Runs the character selection screen. On the first open it builds a row of seven character frames
 * and wires the buttons, and the inventory grid is built once as well. On every open it re-inits
 * the frames for survivor or maniac mode, selects the character stored in player data and
 * refreshes the skill, inventory and rating widgets. SelectCharacter is the central path: it
 * stores the choice, sets the EXP text, portrait and rating, then calls UpdateAll and
 * UpdateMainForms. The selected frame and the mode are static, so the static helpers and other
 * panels read the same state.
 */
using System;
using System.Collections.Generic;
using Galvaro.Tools;
using UnityEngine;
using GameCore.UI.MainMenu;
using GameCore.UI.Common;
using GameCore.UI.Lobby;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Shop;
using GameCore.UI;
using GameCore.Common;
using GameCore.Software;
using GameCore.Data;
using GameCore.Data.Logic;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Skills;
using static HeartEnergyRegeneration;
using ResourceCollection;

namespace GameCore.UI.CharacterSelection
{
	public class UICharacterSelection : MonoBehaviour, UIRootNode
	{
		/// <summary>
		/// InitFramesElements uses the scene widget as frame 0 and clones the rest from it, each
		/// shifted right by one widget width.
		/// </summary>
		private const int framesCharacterCount = 7;
		
		/// <summary>
		/// NGUI colour tags; each is prepended to label text to tint the text that follows it.
		/// </summary>
		private const string colorGrayName = "[8d8d8b]";
		private const string colorGraySkillDescription = "[b7b7b7]";
		private const string colorOrangeSkillDescription = "[ff823e]";
		private const string colorGraySkillCounter = "[787979]";
		private const string colorGreenSkillCounter = "[00f202]";
		
		/// <summary>
		/// Threshold used by ChecknearDistance, measured in the local space of this panel's
		/// transform.
		/// </summary>
		public const float nearDistance = 100f;
		
		private bool isAwaked;
		/// <summary>
		/// Keeps PrepareInventoryFrame from cloning the 4x4 grid again when the screen is reopened.
		/// </summary>
		private bool isItemsInited;

		/// <summary>
		/// Static so that static helpers and other panels (the category switcher reads its charId)
		/// see the same choice; null until the first SelectCharacter, which currentSkillId checks
		/// for.
		/// </summary>
		public static UICharacterSelection_CharacterFrame characterSelected;
		/// <summary>
		/// Static and false at start, so the parameterless InitScreen reopens in the last used
		/// mode, or survivor mode the first time.
		/// </summary>
		private static bool isPlayerManiak = false;
		/// <summary>
		/// Held by the panel: it survives screen reopenings. Awake is guarded by isAwaked, so the
		/// frames are added only once per instance.
		/// </summary>
		private List<UICharacterSelection_CharacterFrame> listOfCharFrames = new List<UICharacterSelection_CharacterFrame>();
		
		public UIButton btnBack;
		public UIButton btnStartGame;
		public GalvaroSimpleButton btnBackgroundDeselectAll;
		public UIWidget wgtFrameSelection;
		public UILabel labelTitleText;
		public UI2DSprite sprCharacter;
		public UILabel expValue;
		public UILabel goldValue;
		public UILabel labelHeartEnergy;
		public UICharacterSelection_Rating ratingSurvivor;
		public UICharacterSelection_Rating ratingManiac;

		[Header(" == АДМИНСКИЕ КНОПКИ == ", order = 1)]
		public GalvaroSimpleButton btnAdminLevelUp;
		public GalvaroSimpleButton btnAdminCharReset;
		public GalvaroSimpleButton btnAdminAdditem;
		public GalvaroSimpleButton btnAdminInventoryClear;
		public GalvaroSimpleButton btnAdminRankUp;
		public GalvaroSimpleButton btnAdminRankDown;
		public GalvaroSimpleButton btnAdminSave;
		
		[Header(" == Переменные для экрана умений == ", order = 1)]
		public UILabel labelSkillDescription;
		public UILabel labelSkillPoints;
		public Transform anchorSkillTree;
		public GalvaroSimpleButton btnSkillUpgrade;
		public UICharacterSelection_SkillAnchor mainSkillAnchor;
		
		[Header(" == Переменные для экрана инвентаря == ", order = 1)]
		public GameObject objItemFrameElement;
		
		[Header(" == Префабы == ", order = 1)]
		public GameObject objPrefabSkillElement;
		public GameObject objPrefabSkillLine;
		public GameObject objPrefabItemElement;
		
		[Header(" == Цвета == ", order = 1)]
		public Color colorSkillGreen;
		
		/// <summary>
		/// Looked up in the panel pool on every access rather than cached.
		/// </summary>
		public static UICharacterSelection instance
		{
			get
			{
				return StateMachine.PanelPool.Get<UICharacterSelection>();
			}
		}

		//=============================================
		// ================ ОСНОВНОЕ ==================
		//=============================================

		void Awake()
		{
			// Если запускаем игру уже не первый раз, такие вызывы бессмысленны
			if (isAwaked)
			{
				return;
			}
			// Set before any work because InitScreen calls Awake directly on every open; without
			// it each call would add another handler to every button and clone the frames again.
			isAwaked = true;
			
			InitFramesElements();
			InitButtons();
			
			// With no character selected yet, currentSkillId is -1, so this empties both the
			// description and skill point labels.
			PrepareSkillDescription();
			
			mainSkillAnchor.Awake();
			
			StoragePlayerData.AddHeartEnergyLabel(labelHeartEnergy);
			StoragePlayerData.AddGoldLabel(goldValue);
		}

		/// <summary>
		/// Reuses the stored mode.
		/// </summary>
		public void InitScreen()
		{
			InitScreen(isPlayerManiak);
		}

		public void InitScreen(bool isPlayerManiakValue)
		{
			// The mode is stored before Awake and the frame init, so everything after this reads
			// the new value.
			isPlayerManiak = isPlayerManiakValue;
			
			Awake();
			
			for (int i = 0; i < listOfCharFrames.Count; i++)
			{
				// Each frame gets the mode and its slot index; SelectCharacter then finds frames
				// by their charId.
				listOfCharFrames[i].Init(isPlayerManiak, i);
			}
			if (isPlayerManiakValue)
			{
				// If no frame has the stored id, SelectCharacter(int) falls back to the first
				// frame.
				SelectCharacter(StoragePlayerData.inst.selectedManiak);
			}
			else
			{
				SelectCharacter(StoragePlayerData.inst.selectedSurvival);
			}
			
			StateMachine.State = StateMachine.GameState.CharacterSelection;
			// The skill window is closed on every open, so the screen never starts with it
			// showing.
			ReactiveUI.SetActiveSafe(UICharacterSelection_SkillWindow.instance.panel, false);
			
			// In maniac mode the Items button is hidden and the Skills category is shown first.
			UICharacterSelection_CategorySwitcher.instance.PrepareButtons(isPlayerManiakValue);
			PrepareInventoryFrame();
			
			UpdateAll();
		}

		/// <summary>
		/// Refreshes the skill tree, inventory and item anchors, highlights only the frame that is
		/// the same object as characterSelected, and rewrites the gold text.
		/// </summary>
		public void UpdateAll()
		{
			UpdateSkillFrame();
			UICharacterSelection_InventoryElement.UpdateInventory();
			UICharacterSelection_ItemAnchor.TotalUpdate();
			for (int i = 0; i < listOfCharFrames.Count; i++)
			{
				listOfCharFrames[i].SetActivatedState(listOfCharFrames[i] == characterSelected);
			}
			goldValue.text = StoragePlayerData.inst.gold.ToString();
		}

		/// <summary>
		/// Static, so it reaches the label fields through the pooled instance.
		/// </summary>
		public static void UpdateMainForms()
		{
			instance.PrepareSkillDescription();
			instance.UpdateCharacterTitle();
			UICharacterSelection_SkillElement.TotalUpdate();
			UICharacterSelection_CategorySwitcher.instance.UpdateSkillCategoryTweener();
		}

		public void UpdateCharacterTitle()
		{
			// Throws if characterSelected is null, so it is only called after a selection.
			labelTitleText.text = colorGrayName + CharactersStorage.Characters[characterSelected.charId].name;
		}

		/// <summary>
		/// Linear search by charId; the fallback to index 0 needs the frames to be built, which
		/// Awake does.
		/// </summary>
		public void SelectCharacter(int charId)
		{
			for (int i = 0; i < listOfCharFrames.Count; i++)
			{
				if (listOfCharFrames[i].charId == charId)
				{
					SelectCharacter(listOfCharFrames[i]);
					return;
				}
			}
			SelectCharacter(listOfCharFrames[0]);
		}

		public void SelectCharacter(UICharacterSelection_CharacterFrame selectThis)
		{
			// Assigned first because every refresh below reads characterSelected.
			characterSelected = selectThis;
			
			int level = StoragePlayerData.inst.dictionaryCharacters[characterSelected.charId].level;
			// The target is the experience entry for the next level; at level 3 it looks up key 4,
			// and with no such key, as at the top level, the label reads "[EXP 120/2147483647]".
			int expToNextLevel = !CharactersStorage.LevelExperience.ContainsKey(level + 1) ? int.MaxValue : CharactersStorage.LevelExperience[level + 1];
			expValue.text = "[EXP " + StoragePlayerData.inst.dictionaryCharacters[characterSelected.charId].exp.ToString() + "/" + expToNextLevel + "]";
			
			MainResourcesCollection.GetCharacterImageHd(characterSelected.charId, sprCharacter);
			
			// Runs before the mode branch, so the ratings and the stored selection are updated
			// after the generic refresh.
			UpdateAll();
			if (isPlayerManiak)
			{
				StoragePlayerData.inst.selectedManiak = characterSelected.charId;
				// Adding (-x - 500) to x sets it to exactly -500 while keeping y and z; from x =
				// -460 the shift is -40.
				sprCharacter.transform.localPosition += Vector3.right * (-sprCharacter.transform.localPosition.x - 500f);
				// Only the rating for the current mode is shown and updated.
				ReactiveUI.SetActiveSafe(ratingSurvivor, false);
				ReactiveUI.SetActiveSafe(ratingManiac, true);
				ratingManiac.UpdateState(characterSelected);
			}
			else
			{
				StoragePlayerData.inst.selectedSurvival = characterSelected.charId;
				sprCharacter.transform.localPosition += Vector3.right * (-sprCharacter.transform.localPosition.x - 460f);
				ReactiveUI.SetActiveSafe(ratingManiac, false);
				ReactiveUI.SetActiveSafe(ratingSurvivor, true);
				ratingSurvivor.UpdateState(characterSelected);
			}
			
			UpdateMainForms();
		}

		private void InitFramesElements()
		{
			for (int i = 0; i < framesCharacterCount; i++)
			{
				UIWidget elem = wgtFrameSelection;
				if (i != 0)
				{
					elem = NGUITools.AddChild(wgtFrameSelection.transform.parent.gameObject, wgtFrameSelection.gameObject).GetComponent<UIWidget>();
				}
				if (i != 0)
				{
					// With a template width of 200, frame 3 sits 600 units right of the template.
					elem.transform.localPosition = wgtFrameSelection.transform.localPosition + Vector3.right * (i * wgtFrameSelection.width);
				}
				listOfCharFrames.Add(elem.GetComponent<UICharacterSelection_CharacterFrame>());
			}
		}

		/// <summary>
		/// When the skill window popup is open, Back only hides it; otherwise it returns to the
		/// main menu. The selections are cleared in both cases.
		/// </summary>
		public static void BackButtonAction()
		{
			if (UICharacterSelection_SkillWindow.instance.popup.objDeactivateOnHide.activeSelf)
			{
				UICharacterSelection_SkillWindow.instance.popup.Hide();
			}
			else
			{
				StateMachine.State = StateMachine.GameState.MainMenu;
			}
			DeselectSkill();
		}
		
		/// <summary>
		/// Called only once, from the guarded Awake, so each button gets a single handler.
		/// </summary>
		void InitButtons()
		{
			btnBack.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play(AudioList.MenuClick);
				BackButtonAction();
			}));

			btnStartGame.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play(AudioList.MenuClick);
				// Progress is saved before the heart energy check, so it is saved even when the
				// game does not start.
				CharactersStorage.Save();
				if (StoragePlayerData.inst.heartEnergy > 0)
				{
					// The release flag chooses the normal lobby or the AI test lobby, and both get
					// the current mode.
					if (ActionManager.Instance.isReleaseVersion)
					{
						UILobby.instance.InitScreen(isPlayerManiak);
					}
					else
					{
						UILobbyAITest.instance.InitScreen(isPlayerManiak);
					}
				}
				else
				{
					UIDialogs_Standart.inst.InitDialog("Нет жизней", "Время до следующей жизни: . Постепенно жизни восстановятся, но можно добавить их досрочно.", "Добавить", () => UIShopNew.instance.OpenHeartFolderForce(), "Назад");
					// The timer gets the same prefix and suffix as the dialog text, so it fills in
					// the gap between them, and it hides the dialog when it finishes.
					new LabelTimer(UIDialogs_Standart.inst.text, "Время до следующей жизни: ", ". Постепенно жизни восстановятся, но можно добавить их досрочно.", 1800, StoragePlayerData.inst.GetLastRegenerationStamp(), () => UIDialogs_Standart.inst.Hide());
				}
				DeselectSkill();
			}));
			
			btnBackgroundDeselectAll.onClick.Add(new EventDelegate(() =>
			{
				DeselectSkill();
			}));
			
			// The admin buttons are optional; these null checks let a scene leave any of them out.
			if (btnAdminLevelUp != null)
			{
				btnAdminLevelUp.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					DeselectSkill();
					StoragePlayerDataOperations.LevelUp(characterSelected.charId);
					characterSelected.labelLevel.text = StoragePlayerDataOperations.GetCharLevel(characterSelected.charId).ToString();
					UpdateMainForms();
				}));
			}
			
			if (btnAdminCharReset != null)
			{
				btnAdminCharReset.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					DeselectSkill();
					StoragePlayerDataOperations.SetNull(characterSelected.charId);
					characterSelected.labelLevel.text = StoragePlayerDataOperations.GetCharLevel(characterSelected.charId).ToString();
					UpdateMainForms();
					UICharacterSelection_SkillAnchor.TotalReset();
				}));
			}
			
			if (btnAdminAdditem != null)
			{
				btnAdminAdditem.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					DeselectSkill();
					ItemData itm = CharactersStorage.GetRandomItem();
					// An item for which CheckItemUsefullProgress is true has a 50% chance of a
					// value from 0.5 to 0.9; any other item gets 1. The inventory key is the item
					// name with its level appended.
					if (CharactersStorage.CheckItemUsefullProgress(itm.id) && UnityEngine.Random.value < 0.5f)
					{
						StoragePlayerDataOperations.AddInventoryItem(itm.name + itm.level.ToString(), 0.5f + UnityEngine.Random.value * 0.4f);
					}
					else
					{
						StoragePlayerDataOperations.AddInventoryItem(itm.name + itm.level.ToString(), 1f);
					}
					UICharacterSelection_InventoryElement.UpdateInventory();
				}));
			}
			
			if (btnAdminInventoryClear != null)
			{
				btnAdminInventoryClear.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					DeselectSkill();
					// Clears the inventory under id -1 as well as the selected character's own.
					StoragePlayerDataOperations.ClearAllInventory(-1);
					StoragePlayerDataOperations.ClearAllInventory(characterSelected.charId);
					UICharacterSelection_InventoryElement.UpdateInventory();
					UICharacterSelection_ItemAnchor.TotalUpdate();
				}));
			}
			
			if (btnAdminRankUp != null)
			{
				btnAdminRankUp.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					StoragePlayerDataOperations.RankUp(characterSelected.charId);
					// Both ratings are updated, whichever one is visible.
					ratingSurvivor.UpdateState(characterSelected);
					ratingManiac.UpdateState(characterSelected);
				}));
			}
			
			if (btnAdminRankDown != null)
			{
				btnAdminRankDown.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					StoragePlayerDataOperations.RankDown(characterSelected.charId);
					ratingSurvivor.UpdateState(characterSelected);
					ratingManiac.UpdateState(characterSelected);
				}));
			}
			
			if (btnAdminSave != null)
			{
				btnAdminSave.onClick.Add(new EventDelegate(() =>
				{
					AudioManager.Play(AudioList.MenuClick);
					DeselectSkill();
					CharactersStorage.Save();
				}));
			}
			
			btnSkillUpgrade.onClick.Add(new EventDelegate(() =>
			{
				UpgradeSkillButton();
			}));
		}

		//=============================================
		// ============= Методы скиллов ===============
		//=============================================

		private void UpdateSkillFrame()
		{
			// skill is null for children without the component, so firstWindow ends up as the
			// first child that has one.
			UICharacterSelection_SkillElement firstWindow = null;
			foreach(Transform category in anchorSkillTree)
			{
				// Skill categories are found by GameObject name equal to the charId in decimal,
				// e.g. "3"; only that one stays active.
				if (string.Compare(category.gameObject.name, characterSelected.charId.ToString()) == 0)
				{
					ReactiveUI.SetActiveSafe(category, true);
					foreach(Transform elem in category)
					{
						UICharacterSelection_SkillElement skill = elem.GetComponent<UICharacterSelection_SkillElement>();
						if (skill != null)
						{
							skill.InitByChar(characterSelected.charId);
						}
						if (firstWindow == null)
						{
							firstWindow = skill;
						}
					}
				}
				else
				{
					ReactiveUI.SetActiveSafe(category, false);
				}
			}
			// Auto-selection happens only when nothing is selected, so an existing selection
			// survives refreshes.
			if (UICharacterSelection_SkillElement.selectedElement == null && firstWindow != null)
			{
				UICharacterSelection_SkillElement.SelectElement(firstWindow);
			}
		}

		/// <summary>
		/// Returns -1 when there is no character or no selected skill element.
		/// </summary>
		public static int currentSkillId
		{
			get
			{
				if (characterSelected == null) return -1;
				if (UICharacterSelection_SkillElement.selectedElement == null) return -1;
				return UICharacterSelection_SkillElement.selectedElement.skillID;
			}
		}

		public void PrepareSkillDescription()
		{
			int currentId = currentSkillId;
			if (currentId < 0)
			{
				labelSkillDescription.text = string.Empty;
			}
			else
			{
				string sName = string.Empty;
				string sDescription = string.Empty;
				int level = 0;
				SkillData skill = CharactersStorage.GetSkill(characterSelected.charId, UICharacterSelection_SkillElement.selectedElement.skillID);
				if (skill != null)
				{
					level = StoragePlayerDataOperations.GetSkillLevel(characterSelected.charId, UICharacterSelection_SkillElement.selectedElement.skillID);
					sName = skill.GetNameWithLevelAndActiveState(level);
					sDescription = skill.GetDescriptionForTree(level);
				}
				// The name goes on the first line and the description on a gray line below; if the
				// skill is not found, both parts are empty.
				labelSkillDescription.text = string.Format("{0}\n" + colorGraySkillDescription + "{1}", sName, sDescription);
			}
			if (characterSelected == null)
			{
				labelSkillPoints.text = string.Empty;
			}
			else
			{
				labelSkillPoints.text = StoragePlayerDataOperations.GetSkillPoint(characterSelected.charId).ToString();
			}
		}

		/// <summary>
		/// With no skill element selected this plays the error sound and shows a tooltip 60 units
		/// above the button, instead of opening the skill window.
		/// </summary>
		public void UpgradeSkillButton()
		{
			if (UICharacterSelection_SkillElement.selectedElement == null)
			{
				AudioManager.Play(AudioList.MenuClickError);
				TooltipManager.instance.SetSpeachText(btnSkillUpgrade.gameObject, "Выберите умение для улучшения", 2f, TooltipManager.BubbleDir.Up_HorizontalAuto, Vector3.up * 60f);
			}
			else
			{
				AudioManager.Play(AudioList.MenuClick);
				UICharacterSelection_SkillWindow.instance.Init();
			}
		}

		/// <summary>
		/// Passes null to the inventory and item anchor SelectElement calls; the selected skill
		/// element is left as it is.
		/// </summary>
		public static void DeselectSkill()
		{
			UICharacterSelection_InventoryElement.SelectElement(null);
			UICharacterSelection_ItemAnchor.SelectElement(null);
		}

		//=============================================
		// ================ Инвентарь ==================
		//=============================================

		public void PrepareInventoryFrame()
		{
			if (isItemsInited)
			{
				return;
			}
			isItemsInited = true;
			// Row i and column j form a 4x4 grid; the template cell is (0,0) and keeps its place.
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					if (i + j > 0)
					{
						GameObject elem = NGUITools.AddChild(objItemFrameElement.transform.parent.gameObject, objItemFrameElement);
						// For example, row 2 and column 1 sit 153 units right and 300 units down
						// from the template and get index 9.
						elem.transform.localPosition = objItemFrameElement.transform.localPosition + Vector3.right * 153f * j + Vector3.down * 150f * i;
						elem.GetComponent<UICharacterSelection_InventoryElement>().InitByNum(i * 4 + j);
					}
				}
			}
			objItemFrameElement.GetComponent<UICharacterSelection_InventoryElement>().InitByNum(0);
		}

		public static Vector3 GetRelativeLocalPosition(Transform item)
		{
			return GalvaroComonTool.GetRelativeLocalPosition(item, instance.transform);
		}

		/// <summary>
		/// True when the two positions, both taken relative to the panel, are at most nearDistance
		/// apart.
		/// </summary>
		public static bool ChecknearDistance(Transform item_1, Transform item_2)
		{
			float distance = Vector3.Distance(GetRelativeLocalPosition(item_1), GetRelativeLocalPosition(item_2));
			return (distance <= nearDistance);
		}
		
		public Shader shaderColored
		{
			get
			{
				return ShadersCollection.inst.shaderColored;
			}
		}
		
		public Shader shaderGray
		{
			get
			{
				return ShadersCollection.inst.shaderGray;
			}
		}
	}
}
