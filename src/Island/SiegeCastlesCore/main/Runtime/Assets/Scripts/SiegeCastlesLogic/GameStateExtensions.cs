/*
 * Groups GameState values into phases: each test is true for the begin, main and exit state of
 * battle or of kingdom.
 */
namespace SiegeCastles{
	public static class GameStateExtensions{

		public static bool InBattle(this GameState state) => state == GameState.BeginBattle || state == GameState.Battle || state == GameState.ExitBattle;
		public static bool InKingdom(this GameState state) => state == GameState.BeginKingdom || state == GameState.Kingdom || state == GameState.ExitKingdom;
	}
}
