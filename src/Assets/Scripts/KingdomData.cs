/*
 * Holds the kingdom's save records and the runtime job model built from them. BuildingData and
 * JobData are flat serializable records kept in KingdomData's lists. Job is the live counterpart
 * of a JobData: it is created either fresh, with a new GUID and the current time, or from saved
 * fields, with the start time round-tripped as a string. A job's timing is derived from its start
 * time and a length. That length comes either from its settings scaled by assigned workers or from
 * its stored upgrade length, depending on job type and reward mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    [System.Serializable]
    public class BuildingData
    {
        public BuildingType BuildingType;
        /// <summary>
        /// Tier 0 is treated as not built by KingdomController's counting and IsBuilded checks.
        /// </summary>
        public int Tier;
        public int UpgradeLevel = 1;
        public string ActiveJobGUID;
    }

    public class Job
    {
        /// <summary>
        /// Looked up in the constructor only when the identifier is not None, and otherwise left
        /// null. GetJobLength and SetJobReady both check for null.
        /// </summary>
        private readonly JobSettings _settings;
        public JobIdentifier JobIdentifier { get; private set; }
        public JobType JobType { get; set; }

        public string GUID { get; private set; }

        public LocalizationKey JobNameKey;

        public int UpgradeLengthInSeconds;

        public System.DateTime JobStartTime { get; private set; }

        public int AssignedWorkers;
        
        public bool JobReady;
        public bool IsFailed;
        
        public JobSettings Settings => _settings;

        /// <summary>
        /// Starts a new job: it gets a fresh GUID and the current time as its start.
        /// </summary>
        public Job(JobIdentifier identifier, JobType type, LocalizationKey jobNameKey, int length = 0, int workers = 0, bool isFailed = false)
        {
            JobIdentifier = identifier;
            JobType = type;
            JobNameKey = jobNameKey;
            GUID = System.Guid.NewGuid().ToString();
            JobStartTime = TimeManager.GetCurrentTime();

            Debug.Log("Job is created as new");

            if (identifier != JobIdentifier.None)
            {
                _settings = KingdomDataStore.Reference.GetJobSettings(type, identifier);
            }

            UpgradeLengthInSeconds = length;
            AssignedWorkers = workers;
            IsFailed = isFailed;
        }

        /// <summary>
        /// Rebuilds a saved job. startTime goes through DateTime.Parse, so it must be a string that
        /// Parse accepts, such as JobData's sortable format.
        /// </summary>
        public Job(JobIdentifier identifier, JobType type, LocalizationKey jobNameKey, int length, string guid, string startTime, int workers, bool isFailed)
        {
            JobIdentifier = identifier;
            JobType = type;
            JobNameKey = jobNameKey;
            GUID = guid;
            JobStartTime = System.DateTime.Parse(startTime);

            Debug.Log("job is constructed by JobData");

            if (identifier != JobIdentifier.None)
            {
                _settings = KingdomDataStore.Reference.GetJobSettings(type, identifier);
            }

            UpgradeLengthInSeconds = length;
            AssignedWorkers = workers;
            IsFailed = isFailed;
        }

        public int GetJobLength()
        {
            // The settings length, scaled by assigned workers, applies only to non-upgrade jobs in
            // Normal reward mode with settings present. Every other case passes
            // UpgradeLengthInSeconds with zero workers to the same scaler.
            if (_settings != null && (JobType != JobType.BuildingTierUpgrade && JobType != JobType.BuildingSubTierUpgrade) 
                    && _settings.JobReward.JobRewardMode == JobRewardMode.Normal)
            {
                return JobManager.Instance.CountJobLengthByDeployedWorkers(_settings.LengthInSeconds, AssignedWorkers);
            }

            return JobManager.Instance.CountJobLengthByDeployedWorkers(UpgradeLengthInSeconds, 0);
        }

        public int GetRemainingSeconds()
        {
            int length = GetJobLength();
            // Elapsed time is truncated to whole seconds. The result goes negative once the job
            // overruns: a length of 300 with 320 seconds elapsed gives -20.
            int elapsedSeconds = (int) (TimeManager.GetCurrentTime() - JobStartTime).TotalSeconds;
            return length - elapsedSeconds;
        }

        public bool JobExpired()
        {
            // The comparison is strictly greater, so a job is not yet expired at exactly its
            // length.
            return (float) (TimeManager.GetCurrentTime() - JobStartTime).TotalSeconds > GetJobLength();
        }

        public void SetJobReady()
        {
            // This guard stops the success roll from running again once the job is ready.
            if (JobReady) { return;}
            
            if (Settings != null && Settings.JobReward.JobRewardMode == JobRewardMode.Tavern 
                    && AssignedWorkers <= Settings.JobReward.JobProbabilities.Count)
            {
                var jobProbability = Settings.JobReward.JobProbabilities[AssignedWorkers-1]; //more workers, more probability
                // Integer Random.Range excludes its upper bound, so rng is 1 to 99. With a
                // probability of 70, rolls of 71 to 99 mark the job failed.
                var rng = UnityEngine.Random.Range(1, 100);

                IsFailed = rng > jobProbability;
            }

            JobReady = true;
        }

        public void SkipSeconds(int seconds)
        {
            // Moves the start earlier instead of shortening the length, so the elapsed time grows.
            // Skipping 60 seconds lowers GetRemainingSeconds by 60.
            JobStartTime = JobStartTime.AddSeconds(-seconds);
        }

        public void ManipulateJobStartTime(System.DateTime manipulatedStartTime)
        {
            JobStartTime = manipulatedStartTime;
        }
    }

    [System.Serializable]
    public class JobData
    {
        public string GUID;
        public JobIdentifier JobIdentifier;
        public JobType JobType;
        public int JobLengthInSeconds;
        public string JobStartTime;

        public int AssignedWorkers;

        public bool Isfailed;

        public LocalizationKey JobNameKey;

        public JobData(JobIdentifier identifier, JobType type, LocalizationKey jobNameKey, int length, string guid, System.DateTime startTime, int workers,  bool isFailed)
        {
            JobIdentifier = identifier;
            JobType = type;
            JobNameKey = jobNameKey;
            JobLengthInSeconds = length;
            GUID = guid;
            // The sortable format keeps whole seconds and no offset, so any fraction of a second
            // is lost when Job parses the string back.
            JobStartTime = startTime.ToString("s"); // Unity doesn't support DateTime serialization, s stands for sortable
            AssignedWorkers = workers;
            Isfailed = isFailed;
        }
    }

    [System.Serializable]
    public class KingdomData
    {
        public List<BuildingData> Buildings = new List<BuildingData>();
        public List<JobData> ActiveJobs = new List<JobData>();
        public List<JobSettingsGroupData> JobSettingsGroups = new List<JobSettingsGroupData>();

        /// <summary>
        /// Empties all three lists in place, without replacing the list objects.
        /// </summary>
        public void Clear()
        {
            Buildings.Clear();
            ActiveJobs.Clear();
            JobSettingsGroups.Clear();
        }
    }
}
