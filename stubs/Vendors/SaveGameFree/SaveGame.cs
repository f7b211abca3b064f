// Stand-in for Bayat's Save Game Free (BayatGames.SaveGameFree): the game only names the namespace, so this
// is the SDK's entry class without members.
namespace BayatGames.SaveGameFree
{
    public static class SaveGame
    {
    }
}
