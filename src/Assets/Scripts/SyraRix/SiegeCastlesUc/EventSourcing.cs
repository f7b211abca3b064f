namespace EventSourcing
{
    /// <summary>
    /// Holds the EventSourcing namespace that PlayerResourceData imports; resource changes are recorded
    /// by ResourceManager and AnalyticsManager, so nothing more lives here.
    /// </summary>
    public static class EventSourcingLog
    {
    }
}
