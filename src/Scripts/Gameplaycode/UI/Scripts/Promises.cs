namespace Promises
{
    /// <summary>
    /// Holds the Promises namespace that ChestRewardsPopup imports; the popup works with callbacks and
    /// coroutines, so nothing more lives here.
    /// </summary>
    public static class PromiseHelpers
    {
    }
}
