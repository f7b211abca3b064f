namespace Assets.Scripts.SyraRix.SiegeCastlesUc.AnaltyicsModels
{
    /// <summary>
    /// Holds the AnaltyicsModels namespace that PopupManager imports; the analytics payloads the game sends
    /// are built in AnalyticsManager, so nothing more lives here.
    /// </summary>
    public static class AnalyticsModels
    {
    }
}
