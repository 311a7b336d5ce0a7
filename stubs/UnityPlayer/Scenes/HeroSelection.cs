// Stand-in for the Unity scene "HeroSelection", built in code (not Unity's file).
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void HeroSelection()
        {
            Build.Common();
        }

        private static void RegisterHeroSelectionPrefabs()
        {
        }
    }
}
