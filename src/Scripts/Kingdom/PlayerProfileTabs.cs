namespace SiegeCastles
{
    // OpenTab(int) casts to this; the value is the index into the panel's tab list.
    public enum PlayerProfileTabs
    {
        Profile = 0,
        Achievements = 1,
        Records = 2,
        Settings = 3,
    }
}
