/*
 * Holds a single long-lived tutorial manager that flags the first-time experience and, when it
 * ends, records completion, saves, moves to the kingdom state and refreshes matchmaking, inventory
 * and analytics.
 */
using UnityUtilities;

namespace SiegeCastles
{
    public class TutorialManager : ImmortalSingletonBase<TutorialManager>
    {
        public TutorialState TutorialState;
        public bool FirstTimeExperienceActive;

        void Awake()
        {
            InitializeSingleton(this);
        }

        public void ActivateFirstTimeExperience()
        {
            FirstTimeExperienceActive = true;
        }

        public void EndFirstTimeExperience()
        {
            GenericManager<CastleSaveLoader>.Instance.Initialize();
            FirstTimeExperienceActive = false;
            // Cleared before Save so the saved player data records the tutorial as done.
            GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial = 0;
            GenericManager<SaveLoadManager>.Instance.Save();

            // Requests the kingdom transition only when not already there.
            if (GenericManager<StateManager>.Instance.CurrentState != GameState.Kingdom)
            {
                GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToKingdom);
            }

            GenericManager<MatchmakingManager>.Instance.FetchOpponents();
            GenericManager<MatchmakingManager>.Instance.StorePlayerCastleData();
            GenericManager<PlayFabManager>.Instance.UpdateInventoryFromPlayfab();

            // Sent after all completion steps have been requested.
            GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorialCompleted);
        }
    }
}
