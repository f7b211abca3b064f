/*
 * Holds the jobs offered for one job type. In Normal mode GetJobSettings returns the whole
 * configured list. In Weighted mode it returns a rotating subset stored in the kingdom's saved
 * data as one JobSettingsGroupData per job type, matched by JobType. While fewer than JobTimer
 * seconds have passed since that record's StartTime, the stored identifiers are mapped back to
 * settings; on first use or once the timer runs out, a new subset is drawn by weight and the game
 * is saved. Remove drops an identifier from the stored subset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/JobSettingsGroup")]
    public class JobSettingsGroup : ScriptableObject
    {
        public JobType JobType;
        public JobMode JobMode;

        [Tooltip("Time in seconds to change weighted tasks")]
        public int JobTimer;

        [Tooltip("Number of weighted tasks to be changed")]
        public int JobCount;

        public List<JobSettings> JobSettings;

        /// <summary>
        /// Fetched from the kingdom manager singleton on every access.
        /// </summary>
        private KingdomData KingdomData
        {
            get { return GenericManager<KingdomManager>.Instance.KingdomData; }
        }

        [Serializable]
        public class JobSettingsWrapper
        {
            public int Weight;
            public JobSettings JobSettings;

            public JobSettingsWrapper(JobSettings jobSettings)
            {
                Weight = jobSettings.JobWeight;
                JobSettings = jobSettings;
            }
        }

        /// <summary>
        /// Returns the first configured job with this identifier, or null, whatever the JobMode.
        /// </summary>
        public virtual JobSettings GetJobSettings(JobIdentifier JobIdentifier)
        {
            return JobSettings.Find((o) => o.JobIdentifier == JobIdentifier);
        }

        public virtual List<JobSettings> GetJobSettings()
        {
            if (JobMode == JobMode.Normal)
            {
                return JobSettings;
            }

            if (JobMode == JobMode.Weighted)
            {
                return FromData();
            }

            // Any mode other than Normal or Weighted yields a new empty list.
            return new List<JobSettings>();
        }

        /// <summary>
        /// For a weighted group with a stored record, returns StartTime plus JobTimer seconds, so
        /// JobTimer 3600 ends one hour after the start. Otherwise it returns default(DateTime),
        /// which is DateTime.MinValue.
        /// </summary>
        public DateTime GetEndTime()
        {
            DateTime startTime = new DateTime();
            if (JobMode == JobMode.Weighted)
            {
                JobSettingsGroupData jobSettingsGroupData =
                    KingdomData.JobSettingsGroups.Find((o) => o.JobType == JobType);
                if (jobSettingsGroupData != null)
                {
                    startTime = jobSettingsGroupData.StartTime.AddSeconds(JobTimer);
                }
            }

            return startTime;
        }

        /// <summary>
        /// Overwrites the stored record's StartTime from raw ticks and does nothing if the group
        /// has no record yet. It does not save.
        /// </summary>
        public void SetStartTime(long ticks)
        {
            JobSettingsGroupData jobSettingsGroupData =
                KingdomData.JobSettingsGroups.Find((o) => o.JobType == JobType);
            if (jobSettingsGroupData != null)
            {
                jobSettingsGroupData.StartTime = new DateTime(ticks);
            }
        }

        private List<JobSettings> FromData()
        {
            List<JobSettings> settings = new List<JobSettings>();
            JobSettingsGroupData jobSettingsGroupData =
                KingdomData.JobSettingsGroups.Find((o) => o.JobType == JobType);
            if (jobSettingsGroupData != null)
            {
                // The stored subset stays valid while elapsed time is under JobTimer. With
                // JobTimer 600, 599 seconds reuses it and 600 seconds rotates it.
                TimeSpan diff = TimeManager.GetCurrentTime() - jobSettingsGroupData.StartTime;
                if (diff.TotalSeconds < JobTimer)
                {
                    foreach (JobIdentifier jobIdentifier in jobSettingsGroupData.JobIdentifiers)
                    {
                        // Find returns null for an identifier that is no longer configured, so a
                        // null entry can end up in the result.
                        settings.Add(JobSettings.Find((o) => o.JobIdentifier == jobIdentifier));
                    }
                }
                else
                {
                    // On expiry the identifiers are cleared and the timer restarts at the current
                    // time before the new draw is recorded. Saving afterwards persists the new
                    // subset and start time.
                    jobSettingsGroupData.JobIdentifiers.Clear();
                    jobSettingsGroupData.StartTime = TimeManager.GetCurrentTime();
                    settings = GetWeightedSettings();
                    foreach (JobSettings jobSettings in settings)
                    {
                        jobSettingsGroupData.JobIdentifiers.Add(jobSettings.JobIdentifier);
                    }

                    GenericManager<SaveLoadManager>.Instance.Save();
                }
            }
            else
            {
                // First call for this job type: the new record's StartTime field initializer
                // already holds the current time. The record is then registered in the kingdom
                // data and saved.
                jobSettingsGroupData = new JobSettingsGroupData();
                jobSettingsGroupData.JobType = JobType;
                settings = GetWeightedSettings();
                foreach (JobSettings jobSettings in settings)
                {
                    jobSettingsGroupData.JobIdentifiers.Add(jobSettings.JobIdentifier);
                }

                KingdomData.JobSettingsGroups.Add(jobSettingsGroupData);
                GenericManager<SaveLoadManager>.Instance.Save();
            }

            return settings;
        }

        /// <summary>
        /// Active jobs are always kept and are not drawn; the rest compete by weight for the
        /// remaining JobCount minus active slots. For example, JobCount 3 with one active job draws
        /// two more, and each pick is removed so it cannot repeat. If active jobs reach or exceed
        /// JobCount, nothing is drawn. A null pick adds nothing, so the list can come out shorter
        /// than JobCount.
        /// </summary>
        private List<JobSettings> GetWeightedSettings()
        {
            List<JobSettings> settings = new List<JobSettings>();
            List<JobSettingsWrapper> jobSettingsWrappers = new List<JobSettingsWrapper>();
            foreach (JobSettings jobSettings in JobSettings)
            {
                if (!GenericManager<JobManager>.Instance.IsActiveJob(jobSettings.JobIdentifier))
                {
                    jobSettingsWrappers.Add(new JobSettingsWrapper(jobSettings));
                }
                else
                {
                    settings.Add(jobSettings);
                }
            }

            int copiesToAdd = JobCount - settings.Count;
            for (int i = 0; i < copiesToAdd; i++)
            {
                JobSettingsWrapper jobSettingsWrapper =
                    jobSettingsWrappers.RandomElementByWeight(o => o.Weight);
                
                if (jobSettingsWrapper != null)
                {
                    settings.Add(jobSettingsWrapper.JobSettings);
                    jobSettingsWrappers.Remove(jobSettingsWrapper);
                }
            }

            return settings
;
        }

        /// <summary>
        /// Returns false when this type has no stored record or the identifier is not in it. It
        /// does not save.
        /// </summary>
        public bool Remove(JobIdentifier JobIdentifier)
        {
            JobSettingsGroupData jobSettingsGroupData =
                KingdomData.JobSettingsGroups.Find((o) => o.JobType == JobType);
            return jobSettingsGroupData != null &&
                   jobSettingsGroupData.JobIdentifiers.Remove(JobIdentifier);
        }

        /// <summary>
        /// True as soon as JobManager reports any listed job as active; a null or empty list gives
        /// false.
        /// </summary>
        public bool HasActiveJobs(List<JobSettings> jobSettings)
        {
            if (jobSettings != null)
            {
                for (int i = 0; i < jobSettings.Count; i++)
                {
                    if (GenericManager<JobManager>.Instance.IsActiveJob(jobSettings[i].JobIdentifier))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
