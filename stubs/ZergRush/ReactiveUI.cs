// Stand-in for the reactive cells library (ZergRush): ReactiveUI helpers for UI objects.
using UnityEngine;

public static class ReactiveUI
{
    // Sets the object active only when that changes its state; a null object is skipped.
    public static void SetActiveSafe(this GameObject obj, bool active)
    {
        if (obj == null || obj.activeSelf == active) return;
        obj.SetActive(active);
    }

    public static void SetActiveSafe(this Component component, bool active)
    {
        if (component == null) return;
        SetActiveSafe(component.gameObject, active);
    }
}
