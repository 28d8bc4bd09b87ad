// Stand-in for Firebase Analytics (Firebase.Analytics): there is no analytics service here; each
// logged event is printed with its parameters.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly long value;

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine("[Analytics] " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }
    }
}
