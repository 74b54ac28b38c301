/*
 * Reports a building type as a completed achievement through Unity's Social API; the id is
 * "build_" plus the type name, and 100 means full progress.
 */
using UnityEngine;

namespace Achievements
{
    public class AchievementManager
    {
        public static AchievementManager Instance = new AchievementManager();

        public void NotifyBuild(BuildingType type)
        {
            Social.ReportProgress("build_" + type.Name, 100, null);
        }
    }
}
