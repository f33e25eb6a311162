// Stand-in for the analytics plug-in (Firebase.Analytics): each event is printed on standard output.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string m_Text;

        public Parameter(string parameterName, string parameterValue) { m_Text = parameterName + "=" + parameterValue; }

        public Parameter(string parameterName, long parameterValue) { m_Text = parameterName + "=" + parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";
        public const string EventLevelStart = "level_start";
        public const string EventLevelEnd = "level_end";
        public const string ParameterLevel = "level";
        public const string ParameterScore = "score";
        public const string ParameterSuccess = "success";
        public const string ParameterAchievementId = "achievement_id";

        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Only prints the event, where Firebase Analytics stores it for upload.
            Console.WriteLine("FirebaseAnalytics: " + name + string.Concat(parameters.Select(p => " " + p.m_Text)));
        }
    }
}
