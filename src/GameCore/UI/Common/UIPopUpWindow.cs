namespace GameCore.UI.Common
{
    /// <summary>
    /// Marks a screen that PanelPool treats as an animated pop-up.
    /// </summary>
    public interface UIPopUpWindow
    {
    }
}
