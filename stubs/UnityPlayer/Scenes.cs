// Stand-in for the Unity project's scene list (not Unity's code): one builder per scene, and the
// prefabs that Resources.Load is asked for (every other path gets a blank placeholder).
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            EngineHost.RegisterScene("Preload", Preload);
            EngineHost.RegisterScene("MenuPrincipal", MenuPrincipal);
            EngineHost.RegisterScene("TestSelectionEquipe", TestSelectionEquipe);
            EngineHost.RegisterScene("HeroSelection", HeroSelection);
            EngineHost.RegisterScene("1PlayerTraining", Match);
            RegisterPreloadPrefabs();
            RegisterHomePrefabs();
            RegisterShopPrefabs();
            RegisterMatchPrefabs();
            RegisterTutorialPrefabs();
            RegisterHeroSelectionPrefabs();
        }
    }
}
