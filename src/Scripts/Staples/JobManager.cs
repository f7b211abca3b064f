/*
 * Holds the live list of timed jobs and runs a coroutine that, every tenth of a second, refreshes
 * timed UI and marks expired jobs ready. Jobs move into and out of the kingdom save data only
 * through WriteActiveJobsToKingdomData and ReadActiveJobsFromKingdomData. Between those calls, the
 * live list and the saved list can differ.
 */
using UnityEngine;
using UnityUtilities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SiegeCastles {
    public class JobManager : ImmortalSingletonBase<JobManager> {

        List<Job> _activeJobs = new List<Job>();

        private KingdomData KingdomData {
            get {
                return GenericManager<KingdomManager>.Instance.KingdomData;
            }
        }

        private void Awake() {
            if (!InitializeSingleton(this))
                return;

            // The polling loop starts only on the instance that won the singleton setup.
            StartCoroutine(TestJobExpirations());
        }

        IEnumerator TestJobExpirations() {
            while (true) {

                // The UI refresh runs on every pass, whether or not any job changed.
                if (UIMasterController.Instance != null) {
                    UIMasterController.Instance.UpdateUIElementsEverySecond();
                }


                for (int i = _activeJobs.Count - 1; i >= 0; i--) {
                    // An expired job is marked ready on every pass while it stays in the list; in
                    // the Kingdom state, the buildings also recheck their job status each time.
                    if (_activeJobs[i].JobExpired()) {
                        _activeJobs[i].SetJobReady();

                        if (GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom) {
                            KingdomStateManager.Instance.KingdomController.CheckActiveJobStatusInBuildings();
                        }

                    }
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        public void ClearAllJobs() {
            _activeJobs.Clear();
        }

        public void RemoveReadyJob(Job jobToRemove) {
            // Jobs that are not yet ready stay in place and no analytics are sent.
            if (jobToRemove.JobReady) {

                _activeJobs.Remove(jobToRemove);

                GenericManager<AnalyticsManager>.Instance.SendAnalyticsJobEnded(jobToRemove);
            }
        }

        public Job AddJob(JobIdentifier identifier, JobType type, LocalizationKey jobNameKey, int lenght = 0, int workers = 0) {

            Job job = new Job(identifier, type, jobNameKey, lenght, workers);
            _activeJobs.Add(job);

            // Jobs with identifier None are still tracked but are not reported to analytics.
            if (identifier !=  JobIdentifier.None) {
                GenericManager<AnalyticsManager>.Instance.SendAnalyticsJobStarted(job);
            }

            return job;
        }
        public List<Job> GetActiveJobs() {
            // Returns the live list itself, so a caller that changes it changes the manager's
            // jobs.
            return _activeJobs;
        }

        public void WriteActiveJobsToKingdomData(bool save = true) {
            // The saved list is rebuilt from scratch, so jobs removed here also vanish from the
            // kingdom data.
            KingdomData.ActiveJobs.Clear();

            foreach (Job job in _activeJobs) {
                KingdomData.ActiveJobs.Add(
                        new JobData(job.JobIdentifier, job.JobType, job.JobNameKey, job.UpgradeLengthInSeconds, job.GUID, job.JobStartTime, job.AssignedWorkers, job.IsFailed)
                    );
            }

            if (save) {
                GenericManager<SaveLoadManager>.Instance.Save();
            }
        }

        public void ReadActiveJobsFromKingdomData() {
            _activeJobs.Clear();

            foreach (JobData job in KingdomData.ActiveJobs) {
                _activeJobs.Add(new Job(job.JobIdentifier, job.JobType, job.JobNameKey, job.JobLengthInSeconds, job.GUID, job.JobStartTime, job.AssignedWorkers, job.Isfailed));
            }

            // Keeps only jobs whose GUID matches some building's ActiveJobGUID. The rest are
            // dropped from the live list, though the kingdom data keeps them until the next write.
            _activeJobs = _activeJobs
                .Where(job => KingdomData.Buildings.Exists(building => building.ActiveJobGUID == job.GUID))
                .ToList();
        }

        /// <summary>
        /// Count jobLenght based on Assigned Workers used
        /// </summary>
        public int CountJobLengthByDeployedWorkers(int originalLength, int assignedWorkers = 0) {
            if (assignedWorkers > 0) {
                int jobLength = 0;

                // Each worker beyond the first cuts a fifth of the original length, using integer
                // division. 100 seconds with 3 workers gives 100 - 2*20 = 60, and 7 workers would
                // give -20, which clamps to 0. Lengths under 5 have a cut of 0 and stay unchanged.
                int ratioOfDeduction = (originalLength / 5);

                jobLength = originalLength - ((assignedWorkers-1) * ratioOfDeduction);

                if (jobLength < 0) {
                    jobLength=0;
                }

                return jobLength;
            }
            else {
                // Zero or negative worker counts leave the length as given.
                return originalLength;
            }
            
        }

        public bool IsActiveJob(JobIdentifier jobIdentifier) {
            return _activeJobs.Exists(o => o.JobIdentifier == jobIdentifier);
        }
    }
}
