namespace Implementation.Central.UnityUtilities
{
    /// <summary>
    /// Holds the Implementation.Central.UnityUtilities namespace that PlayerManager and PopupManager import;
    /// the helpers they use come from the UnityUtilities namespace.
    /// </summary>
    public static class CentralUnityUtilities
    {
    }
}
