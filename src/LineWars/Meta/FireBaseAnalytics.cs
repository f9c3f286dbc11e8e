/*
 * Analytics provider that sends events to Firebase Analytics once its dependencies resolve. Init
 * starts an async dependency check, and its continuation stores the default app; until that
 * happens, LogEvent returns at once and events are dropped. Each event's parameter map is
 * converted into Firebase Parameter objects through one reused list.
 */
using Firebase;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

namespace LineWars.Meta
{
    public class FireBaseAnalytics : IAnalyticsProvider
    {
        private FirebaseApp _fireBaseApp;
        private readonly List<Parameter> _firebaseParams = new List<Parameter>(10);
		
        public void Init()
        {
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available)
                {
                    Debug.Log("Firebase initialized!");
                    _fireBaseApp = FirebaseApp.DefaultInstance;
                }
                else
                {
                    Debug.LogError(string.Format(
                        "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                }
            });
        }

        public void LogEvent(string name, Dictionary<string, object> parameters)
        {
            // Stays null until the Init continuation sees DependencyStatus.Available, so any other
            // status keeps this provider silent.
            if (_fireBaseApp == null) return;
            
            _firebaseParams.Clear();
            // Only string, int and float values become parameters; values of any other type, such
            // as double or bool, are skipped.
            foreach (var parameter in parameters)
            {
                var value = parameter.Value;
                if (value is string)
                    _firebaseParams.Add(new Parameter(parameter.Key, (string) value));
                if (value is int)
                    _firebaseParams.Add(new Parameter(parameter.Key, (int) value));
                if (value is float)
                    _firebaseParams.Add(new Parameter(parameter.Key, (float) value));
            }

            // ToArray copies the reused list, so clearing it on the next call leaves this array
            // untouched.
            FirebaseAnalytics.LogEvent(name, _firebaseParams.ToArray());
        }
    }
}
