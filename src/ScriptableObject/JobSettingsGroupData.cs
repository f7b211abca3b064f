/*
 * Serializable record of a weighted job group's current subset: its job type, when the rotation
 * started and the chosen job identifiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public class JobSettingsGroupData
    {
        public JobType JobType;
        /// <summary>
        /// Initialized to the current time at construction, so a record created by the
        /// parameterless constructor starts its timer immediately.
        /// </summary>
        public DateTime StartTime = TimeManager.GetCurrentTime();
        public List<JobIdentifier> JobIdentifiers = new List<JobIdentifier>();

        public JobSettingsGroupData()
        {
            
        }

        public JobSettingsGroupData(JobType jobType, DateTime startTime, List<JobIdentifier> jobIdentifiers)
        {
            JobType = jobType;
            StartTime = startTime;
            JobIdentifiers = jobIdentifiers;
        }
    }
}
