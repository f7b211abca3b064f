/*
 * Holds PlayFab connection settings and the per-environment title IDs. GetEnvironment resolves an
 * entry in order: an exact environment match, then the first entry flagged IsDefault. It returns
 * null, with an error logged, when the array is empty or neither kind of entry exists.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class PlayFabConfiguration : ScriptableObject
    {
        [Header("Settings")]
        [SerializeField] public PlayFabEnv Environment;

        [SerializeField] public bool LoginOnAwake = true;
        [SerializeField] public int ConnectRetries = 5;
        [SerializeField] public float ConnectInterval = 5f;

        [SerializeField] public PlayFabEnvironment[] Environments;

        public NameGenerator NameGenerator;
        #region Methods

        public PlayFabEnvironment GetEnvironment(PlayFabEnv environment)
        {
            if (Environments == null || Environments.Length == 0)
            {
                Debug.LogError("No PlayFab environments found. Using " + PlayFabSettings.TitleId);

                return null;
            }

            // FirstOrDefault means that duplicate entries for one environment resolve to the
            // earliest one in the array.
            var foundEnvironment = Environments.FirstOrDefault(x => x.Environment.Equals(environment));

            if (foundEnvironment != null)
            {
                return foundEnvironment;
            }

            // Reached only when no entry matches the requested environment.
            foundEnvironment = Environments.FirstOrDefault(x => x.IsDefault.Equals(true));

            if (foundEnvironment == null)
            {
                Debug.LogError(string.Format("Can't find environment {0} or default environment", environment));

                return null;
            }

            // Several defaults are only reported in the log; the first one found is still
            // returned.
            if (Environments.Count(x => x.IsDefault.Equals(true)) > 1)
            {
                Debug.Log(string.Format("More than one default environments found. Using {0}",
                    foundEnvironment.Environment));
            }
            
            return foundEnvironment;
        }

        #endregion
    }

    [System.Serializable]
    public class PlayFabEnvironment
    {
        public PlayFabEnv Environment;
        public string TitleId;
        public bool IsDefault;
    }
}
