/*
 * Hides the listed lights from this camera only: they are switched off just before the camera
 * culls and back on after it renders, so cameras rendering at other times still see them.
 */
using UnityEngine;

namespace GameCore.Tools.LightRendering
{
    public class CameraLightDisabler : MonoBehaviour
    {
        public Light[] lights;

        private void OnPreCull()
        {
            foreach (var l in lights)
            {
                l.enabled = false;
            }
        }

        private void OnPostRender()
        {
            foreach (var l in lights)
            {
                l.enabled = true;
            }
        }
    }
}
