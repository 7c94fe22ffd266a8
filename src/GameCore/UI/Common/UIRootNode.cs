namespace GameCore.UI.Common
{
    /// <summary>
    /// Marks the root component of a screen, so PanelPool registers and switches it.
    /// </summary>
    public interface UIRootNode
    {
    }
}
