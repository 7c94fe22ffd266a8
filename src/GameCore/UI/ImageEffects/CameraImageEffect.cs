/*
 * Draws the camera's image through mat each frame by blitting the source texture to the
 * destination with it.
 */
namespace GameCore.UI.ImageEffects
{
    public class CameraImageEffect : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Material mat;

        void OnRenderImage(UnityEngine.RenderTexture source, UnityEngine.RenderTexture destination)
        {
            UnityEngine.Graphics.Blit(source, destination, mat);
        }
    }
}
