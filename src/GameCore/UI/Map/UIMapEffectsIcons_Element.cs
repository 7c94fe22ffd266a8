/*
 * Holds one effect row's widgets and drains its progress bar every frame from the startTime and
 * maxTime that UIMapEffectsIcons writes. Remaining time is clamped at zero, and disabling the row
 * zeroes maxTime, so Update stops touching the bar.
 */
using UnityEngine;

namespace GameCore.UI.Map
{
    public class UIMapEffectsIcons_Element : MonoBehaviour
    {
        public UI2DSprite sprIco;
        public UILabel labelText;

        public UI2DSprite progressBar;

        [System.NonSerialized]
        public float maxTime,
                     startTime,
                     currentTime;

        void Update()
        {
            if (maxTime > 0f)
            {
                currentTime = maxTime - (Time.realtimeSinceStartup - startTime);

                if (currentTime < 0f) { currentTime = 0f; };

                progressBar.fillAmount = currentTime / maxTime;
            }
        }

        void OnDisable()
        {
            maxTime = 0f;
            startTime = 0f;
        }
    }
}
