// Stand-in for the tutorial's parts of the Unity scene "1PlayerTraining" and for the hand prefab (not Unity's
// files): the speaking dragon "TutorialDragon" that fades in, the "TutorialInstructions" text that types itself,
// both hidden until a tutorial shows them, and the pointing hand "Prefabs/UI/Hand".
using System.Linq;
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void MatchTutorial(Transform dynamicCanvas)
        {
            var dragon = Build.Inactive(Build.Ui("TutorialDragon", dynamicCanvas)).transform;
            foreach (var i in Enumerable.Range(1, 6))
            {
                Build.Go("Part " + i, dragon, typeof(SpriteRenderer), typeof(MeshColorParent));
            }
            Build.Inactive(Build.Ui("TutorialInstructions", dynamicCanvas, typeof(TypingText)));
        }

        private static void RegisterTutorialPrefabs()
        {
            EngineHost.RegisterPrefab("Prefabs/UI/Hand", () =>
            {
                var hand = Build.Go("Hand", null, typeof(MoveManager));
                Build.Inactive(Build.Go("Clic", hand.transform, typeof(SpriteRenderer)));
                Build.Go("NoClic", hand.transform, typeof(SpriteRenderer));
                return hand;
            });
        }
    }
}
