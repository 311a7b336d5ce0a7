// Stand-in for the Unity scene "MenuPrincipal": the modes, options, hero and dragon sheets (not Unity's file).
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void HomeScreen(Transform staticCanvas, Transform dynamicCanvas, RectTransform[] pages, RectTransform[] teamPages)
        {
            staticCanvas.gameObject.AddComponent<MainMenuInitializer>();
            staticCanvas.gameObject.AddComponent<AIManager>();
            staticCanvas.gameObject.AddComponent<ArcadeLevelManager>();
            staticCanvas.gameObject.AddComponent<ButtonHandler>();
        }

        private static void RegisterHomePrefabs()
        {
        }
    }
}
