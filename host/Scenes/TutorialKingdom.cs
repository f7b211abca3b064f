namespace SiegeCastles.Host
{
    public static partial class Scenes
    {
        private static void BuildTutorial() { }
        private static void BuildKingdom() { }
    }
}
