namespace SiegeCastles.Services.RemoteSettings
{
    /// <summary>
    /// Holds the SiegeCastles.Services.RemoteSettings namespace that the leaderboard and building panels
    /// import; remote settings reach the game through FeatureManager, so nothing more lives here.
    /// </summary>
    public static class RemoteSettingsService
    {
    }
}
