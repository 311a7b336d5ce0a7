/*
 * Writes the application version, prefixed with "Version : ", into the Text on the same object at
 * start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.UI
{
    public class VersionDisplayer : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Text>().text = "Version : " + Application.version;
        }
    }
}
