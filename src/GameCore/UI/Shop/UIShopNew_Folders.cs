/*
 * Draws a shop tab button as active or inactive. One static activeFolder is shared by all tabs,
 * and setting it refreshes both the previous folder and the new one, so only one tab looks active.
 */
using UnityEngine;

namespace GameCore.UI.Shop
{
    public class UIShopNew_Folders : MonoBehaviour
    {
        static UIShopNew_Folders activeFolderValue;
        public static UIShopNew_Folders activeFolder
        {
            get
            {
                return activeFolderValue;
            }

            set
            {
                // The old folder is kept so it can drop its active look. The new value must not be
                // null, or UpdateState throws.
                UIShopNew_Folders lastFolder = activeFolderValue;
                activeFolderValue = value;
                if (lastFolder != null)
                {
                    lastFolder.UpdateState();
                }
                activeFolderValue.UpdateState();
            }
        }

        public UI2DSprite sprFolder;

        public GameObject activeState;
        public GameObject disactiveState;

        void Awake()
        {
            UpdateState();
        }

        /// <summary>
        /// Toggles the two state objects and copies the matching folder sprite from the root shop
        /// panel.
        /// </summary>
        public void UpdateState()
        {
            activeState.SetActiveSafe(activeFolderValue == this);
            disactiveState.SetActiveSafe(activeFolderValue != this);

            if (activeFolderValue == this)
            {
                sprFolder.sprite2D = UIShopNew.instance.sprFolderActive.sprite2D;
            }
            else
            {
                sprFolder.sprite2D = UIShopNew.instance.sprFolderDisactive.sprite2D;
            }
        }
    }
}
