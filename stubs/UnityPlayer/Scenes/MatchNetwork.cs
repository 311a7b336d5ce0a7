// Stand-in for the network parts of the Unity scene "1PlayerTraining" (not Unity's file): the "Network Panel"
// that NetworkGameManager writes to, NetworkHub, and NetworkTester's panel: "NetworkTester" (its button, wired to
// SendNotification in the editor: `call "Dynamic Canvas/Network Tester" NetworkTester.SendNotification`) and
// "NetworkTesterInfo", which shows what the hub says.
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void MatchNetwork(Transform dynamicCanvas)
        {
            var panel = dynamicCanvas.Find("Network Panel").gameObject.AddComponent<DescendingMenuHandler>();
            panel.content = (RectTransform)Build.Ui("Content", panel.transform).transform;
            panel.speed = 0.1f;
            Build.Text("Planche haut", panel.content);

            Build.Go("NetworkHub", null, typeof(NetworkHub));
            var tester = Build.Ui("Network Tester", dynamicCanvas, typeof(NetworkTester)).transform;
            Build.Ui("NetworkTester", tester);
            Build.Text("NetworkTesterInfo", tester);
        }
    }
}
