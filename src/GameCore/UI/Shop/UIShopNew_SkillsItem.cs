/*
 * Sets up one shop slot: it places itself in a three-column grid, loads the character's icon, and
 * either shows the name, price and a buy button or marks the slot unavailable.
 */
using GameCore.Common.AudioSystem;
using GameCore.Data;
using GameCore.UI.LevelUp;
using ResourceCollection;
using Galvaro.Tools;
using Tools;
using UnityEngine;

namespace GameCore.UI.Shop
{
	public class UIShopNew_SkillsItem : MonoBehaviour
	{
		public UI2DSprite sprAvatar;
		public UILabel labelName;
		public UILabel labelDescription;
		public UILabel labelPrice;
		public GalvaroSimpleButton btnBuy;
		public GameObject objLock;

		public void Init(int currentObjectNum, int numOfChar, bool isSurvival)
		{
			// Survival characters use ids 0 to 3 and icon slots 0 to 3; the other mode adds 100 to
			// the id and 4 to the slot, so numOfChar 1 gives id 101 and slot 5.
			int charId = numOfChar;
			int imageNum = numOfChar;
			if(!isSurvival)
			{
				charId += 100;
				imageNum += 4;
			}
			// Only survival characters 0 and 1 and other-mode character 0 are unlocked; for
			// example, survival 2 is locked.
			bool isUnlock = !(isSurvival && numOfChar >= 2 || !isSurvival && numOfChar >= 1);

			var column = currentObjectNum % 3;
			// The grid is three columns wide, so slot 4 gives column = 1 and row = 1: x = 0 and y = -270.
			var row = currentObjectNum / 3;

			// Set Position
			transform.localPosition = Vector3.right * (column - 1) * 535.0f + Vector3.up * row * (-270.0f);

			if(isUnlock)
			{
				// Set Skill Cost Text
				labelName.text = CharactersStorage.Characters[charId].name;

				labelPrice.text = UIShopNew_Skills.price.ToString();

				// Set Image
				MainResourcesCollection.GetCharacterImageHd(charId, sprAvatar);

				objLock.SetActiveSafe(false);

				// Set Continue Button
				EventDelegate.Add(btnBuy.onClick, () =>
												{
													AudioManager.Play(AudioList.MenuClick);
													// charId is captured per slot; the level-up only
													// runs if the price check passes.
													if(StoragePlayerDataOperations.VerifyPayment(UIShopNew_Skills.price))
													{
														StoragePlayerDataOperations.LevelUp(charId);
														UILevelUp.instance.Init(charId);
													}
												});
			}
			else
			{
				// Set Image
				MainResourcesCollection.GetCharacterImageHd(charId, sprAvatar);

				btnBuy.gameObject.SetActiveSafe(false);

				labelName.gameObject.SetActiveSafe(false);

				labelDescription.text = "Недоступен";
			}

			// Set Image Size & Position
			sprAvatar.height = UIShopNew_Skills.inst.sizeOfIconImages[imageNum];
			sprAvatar.transform.localPosition = UIShopNew_Skills.inst.positionsOfIconImages[imageNum];
		}
	}
}
