/*
 * UpdateShader makes the attached camera draw with the assigned shader; the empty tag replaces the
 * shader of every object, and the change applies only once this method is called.
 */
using UnityEngine;

namespace GameCore.Tools.LightRendering
{
    public class CameraLightRenderer : MonoBehaviour
    {
        public Shader shader;

        private Camera camera;

        public void UpdateShader()
        {
            camera = GetComponent<Camera>();
            camera.SetReplacementShader(shader, "");
        }
    }
}
