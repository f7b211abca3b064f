// Stand-in for Firebase Analytics (Firebase.Analytics): logs each event.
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
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string firebaseEvent = name + "(" + string.Join(", ", (parameters ?? new Parameter[0]).Select(p => p.ToString())) + ")";
            Debug.Log("[Firebase] " + firebaseEvent);
        }
    }
}
