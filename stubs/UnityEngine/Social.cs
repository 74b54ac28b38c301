// Stand-in for Unity's Social API: the platform's achievements service, keeping what was reported.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Stand-in only: the last progress reported per achievement id (100 is complete).</summary>
        public static Dictionary<string, double> Reported = new Dictionary<string, double>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Reported[achievementID] = progress;
        }
    }
}
