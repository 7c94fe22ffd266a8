namespace GameCore.Enums
{
    /// <summary>
    /// How the local player steers the character.
    /// </summary>
    public enum ControlType
    {
        Touch,
        Joystick
    }
}
