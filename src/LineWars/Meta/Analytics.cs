/*
 * Forwards each logged event and its parameter map to every provider added through AddProvider,
 * which initializes a provider before adding it to the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LineWars.Meta
{
    public static class Analytics
    {
        private static readonly List<IAnalyticsProvider> Providers = new List<IAnalyticsProvider>();

        public static void AddProvider(IAnalyticsProvider provider)
        {
            provider.Init();
            Providers.Add(provider);
        }

        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            try
            {
                // An exception from one provider is logged and ends the loop, so the providers
                // after it do not receive that event.
                foreach (var provider in Providers) provider.LogEvent(name, parameters);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }
}
