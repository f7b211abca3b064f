/*
 * Carries a win-streak length and, given the localized template for the fixed win-streak key, puts
 * the streak into its {0} placeholder.
 */
namespace SiegeCastles {
    public struct PlayerProfileWinStreak : ILocalization {

        private readonly int _streakSize;
        public string Key {
            get;
        }

        public PlayerProfileWinStreak(int streakSize) {
            _streakSize = streakSize;
            Key = LocalizationKey.ProfileAchievementsRecordsWinStreak.ToString();
        }

        public string Localize(string baseString) {
            return string.Format(baseString, FloatStringCache.Get(_streakSize));
        }
    }
}
