// Stand-in for Firebase Analytics (Firebase.Analytics): records each event in FirebaseAnalytics.Events and logs it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; }
        public string Value { get; }

        public override string ToString() => Name + "=" + Value;
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Every event logged, as "name(param=value, ...)".</summary>
        public static readonly List<string> Events = new List<string>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string firebaseEvent = name + "(" + string.Join(", ", (parameters ?? new Parameter[0]).Select(p => p.ToString())) + ")";
            Events.Add(firebaseEvent);
            Debug.Log("[Firebase] " + firebaseEvent);
        }
    }
}
