/*
 * Contract for an analytics backend: an Init call and named events logged with a dictionary of
 * parameters.
 */
using System.Collections.Generic;

namespace LineWars.Meta
{
    public interface IAnalyticsProvider
    {
        void Init();
        void LogEvent(string name, Dictionary<string, object> parameters);
    }
}
