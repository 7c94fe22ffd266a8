namespace GameCore.Data
{
    /// <summary>
    /// The logged-in account of this device.
    /// </summary>
    public static class Player
    {
        public static int id;
        public static string token;
        public static bool inFight;
    }
}
