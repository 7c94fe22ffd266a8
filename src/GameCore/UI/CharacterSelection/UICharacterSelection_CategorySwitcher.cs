/*
 * Switches the character screen between categories. Assigning the state property hides the item
 * and skill object lists, shows the list for the new state, swaps the folder sprite on each button
 * and refreshes the pulsing tween on the Skills button. InitScreen calls PrepareButtons with the
 * maniac flag. With the flag set, Items is hidden and the layout opens on Skills; without it, the
 * layout opens on Items. The Shop button opens the shop folder that matches the current category,
 * while Clothes only shows a tooltip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Galvaro.Tools;
using GameCore.Data.Logic;
using GameCore.Common.AudioSystem;
using GameCore.UI.Common;
using GameCore.UI.Lobby.Skills;
using GameCore.Common;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Skills;

namespace GameCore.UI.CharacterSelection
{
	public class UICharacterSelection_CategorySwitcher : MonoBehaviour
	{
		/// <summary>
		/// Buttons sit in a row at y 55, starting at x -375 and 175 apart. With Items shown they
		/// land at -375, -200, -25 and 150; with Items hidden, Skills starts at -375.
		/// </summary>
		private const float positionY = 55f;
		private const float positionLeftX = -375f;
		private const float positionRightX = 375f;
		private const float positionDiv = 175f;
		
		/// <summary>
		/// Starts at None, so the first assignment in PrepareButtons always passes the equality
		/// check and applies the layout.
		/// </summary>
		private States stateValue = States.None;
		
		[Header(" == Кнопки категорий == ", order = 1)]
		public GalvaroSimpleButton btnItems;
		public GalvaroSimpleButton btnSkills;
		public GalvaroSimpleButton btnClothes;
		public GalvaroSimpleButton btnShop;
		/// <summary>
		/// Buttons in this list keep their sprite when the state changes.
		/// </summary>
		public List<GalvaroSimpleButton> btnsDontChangeColor = new List<GalvaroSimpleButton>();
		
		[Header(" == Спрайты == ", order = 1)]
		public UI2DSprite sprFolderActive;
		public UI2DSprite sprFolderDisactive;
		public UI2DSprite sprFolderSpecialActive;
		public UI2DSprite sprFolderSpecialDisactive;
		
		public TweenColor tweenSkillCategory;
		
		[Header(" == Списки элементов == ", order = 1)]
		public List<GameObject> listElementsItems = new List<GameObject>();
		public List<GameObject> listElementsSkills = new List<GameObject>();
		
		/// <summary>
		/// The switcher sits on the same GameObject as the selection panel.
		/// </summary>
		public static UICharacterSelection_CategorySwitcher instance
		{
			get
			{
				return UICharacterSelection.instance.GetComponent<UICharacterSelection_CategorySwitcher>();
			}
		}

		public void PrepareButtons(bool isItemsHide)
		{
			float countPositionX = positionLeftX;
			if (isItemsHide)
			{
				ReactiveUI.SetActiveSafe(GetBtnObj(btnItems), false);
				state = States.Skills;
			}
			else
			{
				ReactiveUI.SetActiveSafe(GetBtnObj(btnItems), true);
				SetBtnPos(btnItems, countPositionX);
				countPositionX += positionDiv;
				state = States.Items;
			}
			SetBtnPos(btnSkills, countPositionX);
			countPositionX += positionDiv;
			SetBtnPos(btnClothes, countPositionX);
			countPositionX += positionDiv;
			SetBtnPos(btnShop, countPositionX);
		}

		private void Awake()
		{
			btnItems.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play(AudioList.MenuClick);
				state = States.Items;
				UICharacterSelection.DeselectSkill();
			}));
			
			btnSkills.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play(AudioList.MenuClick);
				state = States.Skills;
				UICharacterSelection.DeselectSkill();
			}));
			
			btnClothes.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play(AudioList.MenuClickError);
				TooltipManager.instance.SetSpeachText(btnClothes.gameObject, "Одежда будет доступна в следующих обновлениях", 2f, TooltipManager.BubbleDir.Down_HorizontalAuto, Vector3.up * -60f);
				UICharacterSelection.DeselectSkill();
			}));
			
			btnShop.onClick.Add(new EventDelegate(() =>
			{
				AudioManager.Play(AudioList.MenuClick);
				GameCore.UI.Shop.UIShopNew.instance.Init();
				if (state == States.Items)
				{
					GameCore.UI.Shop.UIShopNew.instance.OpenItemsFolderForce();
				}
				else
				{
					GameCore.UI.Shop.UIShopNew.instance.OpenSkillFolderForce();
				}
				UICharacterSelection.DeselectSkill();
			}));
		}

		private States state
		{
			get
			{
				return stateValue;
			}
			set
			{
				// Assigning the current value does nothing, and the tween refresh is skipped as
				// well.
				if (value == stateValue)
				{
					return;
				}
				stateValue = value;
				// Both lists are hidden first, so Clothes and Shop leave neither list visible.
				foreach (GameObject obj in listElementsItems)
				{
					ReactiveUI.SetActiveSafe(obj, false);
				}
				foreach (GameObject obj in listElementsSkills)
				{
					ReactiveUI.SetActiveSafe(obj, false);
				}
				switch (stateValue)
				{
					case States.Items:
						foreach (GameObject obj in listElementsItems)
						{
							ReactiveUI.SetActiveSafe(obj, true);
						}
						break;
					case States.Skills:
						foreach (GameObject obj in listElementsSkills)
						{
							ReactiveUI.SetActiveSafe(obj, true);
						}
						break;
				}
				SetBtnState(btnItems, stateValue == States.Items);
				SetBtnState(btnSkills, stateValue == States.Skills);
				SetBtnState(btnClothes, stateValue == States.Clothes);
				SetBtnState(btnShop, stateValue == States.Shop);
				UpdateSkillCategoryTweener();
			}
		}
		
		public void UpdateSkillCategoryTweener()
		{
			// The Skills button pulses only while another category is shown and some skill of the
			// selected character can be upgraded; otherwise the tween is stopped and reset to its
			// start colour. This needs a selected character.
			if (stateValue != States.Skills && StoragePlayerDataOperations.CheckCanUpgradeAnySkill(UICharacterSelection.characterSelected.charId))
			{
				// A running tween is not restarted.
				if (!tweenSkillCategory.enabled)
				{
					GalvaroTweensAnimator.PlayFormStart(tweenSkillCategory);
				}
			}
			else
			{
				GalvaroTweensAnimator.SetNull(tweenSkillCategory);
				tweenSkillCategory.value = tweenSkillCategory.from;
			}
		}

		private void SetBtnPos(GalvaroSimpleButton btn, float x)
		{
			// The button's parent, the folder sprite, is moved, so the sprite and the button move
			// together.
			btn.transform.parent.localPosition = Vector3.right * x + Vector3.up * positionY;
		}
		
		private GameObject GetBtnObj(GalvaroSimpleButton btn)
		{
			return btn.transform.parent.gameObject;
		}
		
		private void SetBtnState(GalvaroSimpleButton btn, bool isActive)
		{
			if (btnsDontChangeColor.Contains(btn))
			{
				return;
			}
			btn.transform.parent.GetComponent<UI2DSprite>().sprite2D = (!isActive) ? sprFolderDisactive.sprite2D : sprFolderActive.sprite2D;
		}

		private enum States
		{
			None,
			Items,
			Skills,
			Clothes,
			Shop
		}
	}
}
