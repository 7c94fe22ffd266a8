/*
 * Handles the Escape key, closing the topmost open overlay or else passing the press to
 * StateMachine.BackButtonAction.
 */
using UnityEngine;
using GameCore.Common;

public class BackButtonAction : MonoBehaviour
{
    float lastClick;

    void Update()
    {
        // Presses within 0.25 s of real time of the last one are dropped; realtimeSinceStartup
        // keeps this working even when time scale is zero.
        if (Input.GetKeyDown(KeyCode.Escape) && Time.realtimeSinceStartup - lastClick > 0.25f)
        {
            lastClick = Time.realtimeSinceStartup;

            GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.MenuClick);

            // Only the first matching branch acts, so overlays close one per press; while an own
            // ad is on screen the press only logs a warning.
            if (AdsController.inst.videoPlayer.gameObject.activeInHierarchy || AdsController.inst.cardHeroesAd.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Cards ads showing");
            }
            else if (TooltipManager.isActive)
            {
				TooltipManager.instance.CloseBubble();
            }
            else if(GameCore.UI.Common.UIDialogs_Standart.isActiveted)
            {
                GameCore.UI.Common.UIDialogs_Standart.isActiveted = false; 
            }
            else if (GameCore.UI.LevelUp.UILevelUp.instance.gameObject.activeSelf)
            {
                GameCore.UI.LevelUp.UILevelUp.instance.Hide();
            }
            else
            {
                StateMachine.BackButtonAction();
            }
        }
    }
}
