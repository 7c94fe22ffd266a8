/*
 * Keeps a UI element pinned over a world object. Each frame the target's world position is
 * projected through the camera that draws the target's layer, then unprojected through the camera
 * that draws this element's layer, and the offsets are added. Cameras are found once in Start, so
 * the target must be set by then and neither layer should change afterwards. The static
 * GetActualPosition overloads give other code the same projection without this component.
 */
using UnityEngine;

namespace GameCore.UI.Common.Gizmos
{

    public class UIFollowTarget : MonoBehaviour
    {
        public Transform target;
        public Vector3 relativePosition;
        /// <summary>
        /// Not serialized, so it is never saved with the scene or prefab and starts at zero; code
        /// sets it at runtime as an extra shift on top of relativePosition.
        /// </summary>
        [System.NonSerialized]
        public Vector3 offsetPosition;

        private Transform mTrans;
        private Camera mGameCamera;
        private Camera mUICamera;
        private bool mIsVisible;

        public bool disableIfInvisible = true;

        private void Awake()
        {
            mTrans = transform;
        }

        private void Start()
        {
            if (target != null)
            {
                mGameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
                mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);
            }
            else
            {
                Debug.LogError("Expected to have 'target' set to a valid transform", this);
                enabled = false;
            }
        }

        private void SetVisible(bool val)
        {
            mIsVisible = val;
            for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
                NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
        }

        private void Update()
        {
            // The projected position is already rounded; relativePosition and offsetPosition are
            // added afterwards, so fractional offsets make the final position fractional again.
            mTrans.localPosition = GetActualPosition(mGameCamera, mUICamera, target, mTrans) + relativePosition + offsetPosition;
        }

        public static Vector3 GetActualPosition(Camera targCamera, Camera uiCamera, Transform targ, Transform element)
        {
            if (targCamera == null || targ == null || element == null)
            {
                return Vector3.zero;
            }

            // Moves element as a side effect. Its world position is set from the viewport point,
            // then its localPosition is read back, which converts the point into the parent's
            // space. Rounding then snaps x and y, so a local (12.6, -3.4, 5) becomes (13, -3, 0).
            Vector3 pos = targCamera.WorldToViewportPoint(targ.position);
            element.position = uiCamera.ViewportToWorldPoint(pos);
            pos = element.localPosition;
            pos.x = Mathf.RoundToInt(pos.x);
            pos.y = Mathf.RoundToInt(pos.y);
            pos.z = 0f;
            return pos;
        }

        public static Vector3 GetActualPosition(Transform targ, Transform element)
        {
            if (targ == null || element == null)
            {
                return Vector3.zero;
            }

            Camera targCamera = NGUITools.FindCameraForLayer(targ.gameObject.layer);
            Camera uiCamera = NGUITools.FindCameraForLayer(element.gameObject.layer);
            Vector3 pos = targCamera.WorldToViewportPoint(targ.position);
            element.position = uiCamera.ViewportToWorldPoint(pos);
            pos = element.localPosition;
            pos.x = Mathf.RoundToInt(pos.x);
            pos.y = Mathf.RoundToInt(pos.y);
            pos.z = 0f;
            return pos;
        }

        /// <summary>
        /// Unlike the other overloads, returns a screen point from the main menu's parent camera
        /// and leaves element untouched. Nothing is rounded here, and z keeps the viewport depth.
        /// </summary>
        public static Vector3 GetActualPosition(Transform targ)
        {
            if (targ == null)
            {
                return Vector3.zero;
            }

            Camera targCamera = NGUITools.FindCameraForLayer(targ.gameObject.layer);
            Camera uiCamera = UI.MainMenu.UIMainMenu.instance.transform.parent.GetComponent<Camera>();
            Vector3 pos = targCamera.WorldToViewportPoint(targ.position);
            return uiCamera.ViewportToScreenPoint(pos);
        }
    }
}
