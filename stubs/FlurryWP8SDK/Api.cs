// Stands in for the analytics service's SDK: what it is given is kept in order instead of being sent.
using System.Collections.Generic;
using FlurryWP8SDK.Models;

namespace FlurryWP8SDK
{
    public static class Api
    {
        // Host-side: what reached the service, in order.
        public static readonly List<Logged> Record = new List<Logged>();

        public static void StartSession(string apiKey)
        {
            Record.Add(new Logged("StartSession", apiKey, null, false));
        }

        public static void LogEvent(string eventName)
        {
            LogEvent(eventName, null, false);
        }

        public static void LogEvent(string eventName, bool timed)
        {
            LogEvent(eventName, null, timed);
        }

        public static void LogEvent(string eventName, List<Parameter> parameters)
        {
            LogEvent(eventName, parameters, false);
        }

        public static void LogEvent(string eventName, List<Parameter> parameters, bool timed)
        {
            Record.Add(new Logged("LogEvent", eventName, parameters, timed));
        }

        public static void EndTimedEvent(string eventName)
        {
            Record.Add(new Logged("EndTimedEvent", eventName, null, false));
        }
    }

    public record Logged(string Call, string Name, List<Parameter> Parameters, bool Timed);
}

namespace FlurryWP8SDK.Models
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
