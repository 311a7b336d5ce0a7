// Stand-in for the Unity scenes "TestSelectionEquipe" (team selection) and "1PlayerTraining" (the match),
// built in code (not Unity's files).
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void TestSelectionEquipe()
        {
            Build.Common();
        }

        private static void Match()
        {
            Build.Common();
        }

        private static void RegisterMatchPrefabs()
        {
        }
    }
}
