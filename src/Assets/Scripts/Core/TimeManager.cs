/*
 * Keeps a game clock that is seeded from a server time stamp fetched by a PlayFab cloud script.
 * Update sends the first request as soon as the client is logged in, and each regain of focus
 * requests a fresh stamp. Between replies the static clock is advanced locally from frame time,
 * and GetCurrentTime adds the cheat offsets on top, so all callers share one clock.
 */
using System;

using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

using UnityUtilities;

namespace SiegeCastles
{
    public class TimeManager : ImmortalSingletonBase<TimeManager>
    {
        /// <summary>
        /// Static so GetCurrentTime can be static; it stays at DateTime's default value until the
        /// first reply arrives.
        /// </summary>
        static DateTime _localCurrentTime;
        DateTime _localServerTime;
        float _timerForLocalClock;
        bool _firstCallMade;
        bool _timeHasBeenUpdated;

        /// <summary>
        /// Offsets added to every GetCurrentTime reading; they never change the stored clock.
        /// </summary>
        public static double CheatedDays = 0;
        public static double CheatedHours = 0;
        public static double CheatedMinutes = 0;

        private bool IsClientLoggedIn()
        {
            return PlayFabClientAPI.IsClientLoggedIn();
        }
         
        //Starts cloudscripts for retriving the server side time. Makes call only once. Called in Update
        private void FirstTimeStampCall()
        {
            if(_firstCallMade)
            {
                return;
            }

            if(!IsClientLoggedIn())
            {
                return;
            }

            StartCloudGetServerTimestamp();
            // Set only after the request is sent, so this call repeats every frame until the
            // client is logged in.
            _firstCallMade = true;
        }

        private void Awake()
        {
            InitializeSingleton();
        }

        //Calls for the server time
        private void Update()
        {
            FirstTimeStampCall();

            if(Utility.GetDebugKeyDown("t")) { print("CURRENT TIME " + GetCurrentTime().ToString()); }

            if(GetIfFirstTimeFromServer())
            {
                _timerForLocalClock += Time.deltaTime;

                // Adds time in chunks of at least one second, and only while a reply has arrived
                // since the last loss of focus. For example, a 2.4 second frame adds 2.4 seconds,
                // but a 10 second stall adds only 3.
                if(_timerForLocalClock >= 1f && _timeHasBeenUpdated)
                {
                    _localCurrentTime = _localCurrentTime.AddSeconds(AddSeconds(_timerForLocalClock));
                    _timerForLocalClock = 0;
                }
            }
        }

        double AddSeconds(float secondsToAdd)
        {
            return Mathf.Clamp(secondsToAdd, 0.0f, 3f);
        }

        //Called when the application is in focus. This is used to get accurate time in different scenarios
        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                StartCloudGetServerTimestamp();
            }
            else
            {
                // Losing focus pauses local advancement until the next reply reseeds the clock.
                _timeHasBeenUpdated = false;
            }
        }

        void StartCloudGetServerTimestamp()
        {
            if(!IsClientLoggedIn())
            {
                return;
            }

            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "timeStamp", 

                GeneratePlayStreamEvent = true

            }, OnCloudGetServerTimestamp, OnCloudGetServerTimestampErrorShared);
        }

        void OnCloudGetServerTimestamp(ExecuteCloudScriptResult result)
        {
            // Get the timestamp. Fairly simple
            object timestamp;
            ((JsonObject)result.FunctionResult).TryGetValue("timeValue", out timestamp);
            DateTime dateService;
            // Parse it to a date. Also simple
            DateTime.TryParse((string)timestamp, out dateService);

            // TimeSpan is a struct that represents time
            TimeSpan timeInSeconds = TimeSpan.FromSeconds(Convert.ToDouble(timestamp));

            DateTime timeValue = new DateTime(timeInSeconds.Ticks);

            timeValue = timeValue.AddYears(1969);

            // Each reply overwrites both the server time and the running clock, so a regain of
            // focus jumps the clock to the server's value.
            GenericManager<TimeManager>.Instance._localServerTime = timeValue;
            _localCurrentTime = _localServerTime;

            _timeHasBeenUpdated = true;
        }

        void OnCloudGetServerTimestampErrorShared(PlayFabError error)
        {
            Debug.Log(error.GenerateErrorReport());
        }

        public bool GetIfFirstTimeFromServer()
        {
            // True as soon as the first request has gone out, before any reply is received.
            return _firstCallMade;
        }

        public static DateTime GetCurrentTime()
        {
            DateTime time = _localCurrentTime.AddDays(CheatedDays);
            time = time.AddHours(CheatedHours);
            time = time.AddMinutes(CheatedMinutes);
            return time;
        }
    }
}
