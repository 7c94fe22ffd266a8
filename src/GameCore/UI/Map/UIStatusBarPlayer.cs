/*
 * Personal status bar with an icon, text and progress for being healed, freed or recovering. Each
 * update shows the bar for 0.15 s, and Update hides it when that time runs out, so it stays up
 * only while updates keep arriving.
 */
using UnityEngine;

namespace GameCore.UI.Map
{
	public class UIStatusBarPlayer : MonoBehaviour
	{
		public UI2DSprite sprIcoFree;

		public UI2DSprite sprIcoHeal;

		public UI2DSprite progress;

		public UILabel text;

		private float timer;

		public void UpdateStatus(GameCore.Common.Game.Abilities.BaseAbility ability)
		{
			// The cast relies on the caller having checked that the target is a PlayerObject.
			GameCore.Data.PlayerObject playerObject = (GameCore.Data.PlayerObject)ability.target;
			// The bar is hidden when timerHealByOther is zero or less, before the id is even
			// checked.
			if (playerObject.timerHealByOther <= 0f)
			{
				base.gameObject.SetActive(false);
				return;
			}
			if (string.Compare(ability.ability.id, "Heal", true) == 0)
			{
				this.sprIcoHeal.gameObject.SetActive(true);
				this.sprIcoFree.gameObject.SetActive(false);
				this.text.text = "Вас лечат";
			}
			else if (string.Compare(ability.ability.id, "Free", true) == 0)
			{
				this.sprIcoHeal.gameObject.SetActive(false);
				this.sprIcoFree.gameObject.SetActive(true);
				this.text.text = "Вас спасают";
			}
			else
			{
				if (string.Compare(ability.ability.id, "Recover", true) != 0)
				{
					// An unknown id leaves visibility and the timer as they were.
					return;
				}
				this.sprIcoHeal.gameObject.SetActive(true);
				this.sprIcoFree.gameObject.SetActive(false);
				this.text.text = "Восстановление";
			}
			base.gameObject.SetActive(true);
			this.progress.fillAmount = ability.GetProgressCell(ability.target).value;
			this.timer = 0.15f;
		}

		public void UpdateStatusRecover(float progressValue)
		{
			this.sprIcoHeal.gameObject.SetActive(true);
			this.sprIcoFree.gameObject.SetActive(false);
			this.text.text = "Восстановление";
			base.gameObject.SetActive(true);
			this.progress.fillAmount = progressValue;
			this.timer = 0.15f;
		}

		private void Update()
		{
			// The check runs before the subtraction, so once the timer crosses zero the bar is
			// hidden on the following frame.
			if (this.timer <= 0f)
			{
				base.gameObject.SetActive(false);
			}
			this.timer -= Time.deltaTime;
		}
	}
}
