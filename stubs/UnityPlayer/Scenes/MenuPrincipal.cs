// Stand-in for the Unity scene "MenuPrincipal" (the home screen), built in code (not Unity's file).
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void MenuPrincipal()
        {
            Build.Common();
        }

        private static void RegisterHomePrefabs()
        {
        }
    }
}
