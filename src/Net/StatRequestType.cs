namespace Net
{
    /// <summary>
    /// Named game events for StatisticRequest.
    /// </summary>
    public enum StatRequestType
    {
        LevelUp,
        SkillUpgrade,
        RushMan,
        HitMan
    }
}
