namespace UnityUtilities.JSONParsing
{
    /// <summary>
    /// Holds the UnityUtilities.JSONParsing namespace that IAPStoreProduct imports; the game uses
    /// Newtonsoft.Json for its JSON, so nothing more lives here.
    /// </summary>
    public static class JSONParser
    {
    }
}
