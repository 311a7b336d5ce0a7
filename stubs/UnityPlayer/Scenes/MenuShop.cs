// Stand-in for the Unity scene "MenuPrincipal": the item shop and bag, the quests and chest, the cristal
// packs and ads (not Unity's file).
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void ShopScreen(Transform staticCanvas, Transform dynamicCanvas, RectTransform[] pages, RectTransform[] teamPages)
        {
        }

        private static void RegisterShopPrefabs()
        {
        }
    }
}
