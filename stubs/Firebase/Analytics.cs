// Stand-in for Firebase Analytics (Firebase.Analytics): each event is written to the log and kept in FirebaseAnalytics.Logged.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string name;
        readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public override string ToString()
        {
            return name + "=" + value;
        }
    }

    public static class FirebaseAnalytics
    {
        /// Host side: each logged event ("name k=v ...") and screen ("screen Name"), oldest first.
        public static readonly List<string> Logged = new List<string>();

        public static void LogEvent(string name)
        {
            Write(name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Write(name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Write(name + " " + string.Join(" ", (object[])parameters));
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Write("screen " + screenName);
        }

        static void Write(string line)
        {
            lock (Logged)
            {
                Logged.Add(line);
            }
            UnityEngine.Debug.Log("[analytics] " + line);
        }
    }
}
