/*
 * Shows or hides admin-only UI objects. Each instance registers itself in a static list on Awake
 * and sets its own visibility. ForceUpdateStates reapplies visibility to every registered element
 * when called.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.UI.Common;
using GameCore.Common;

public class HideAdminElements : MonoBehaviour
{
    public static List<HideAdminElements> listOfElements = new List<HideAdminElements>();

    public bool isShowOnPC;

    public static void ForceUpdateStates()
    {
        foreach (var element in listOfElements)
        {
            ReactiveUI.SetActiveSafe(element.gameObject, element.checkVisible);
        }
    }

    private void Awake()
    {
        // The check keeps each element listed once.
        if (!listOfElements.Contains(this))
        {
            listOfElements.Add(this);
        }

        ReactiveUI.SetActiveSafe(gameObject, checkVisible);
    }

    public bool checkVisible
    {
        get
        {
            // With isShowOnPC the element always shows in the editor and the Windows player;
            // elsewhere, or without the flag, it appears only when admin display is on in a
            // non-release build.
            if (isShowOnPC)
            {
                if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return true;
                }
            }

            return UISettings.isShowAdmin && !ActionManager.Instance.isReleaseVersion;
        }
    }
}
