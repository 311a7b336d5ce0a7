/*
 * Writes PlayerData.Name into TextMesh components on this object and its children, and into UI
 * Text on this object only. This happens on Start, on OnEnable and on each ForceUpdate call.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameManager : MonoBehaviour
{
    void Start() => ForceUpdate();

    void OnEnable() => ForceUpdate();

    public void ForceUpdate()
    {
        foreach (var text in GetComponents<TextMesh>())
        {
            text.text = PlayerInfo.PlayerData.Name;
        }

        foreach (var text in GetComponentsInChildren<TextMesh>())
        {
            text.text = PlayerInfo.PlayerData.Name;
        }

        foreach (var text in GetComponents<Text>())
        {
            text.text = PlayerInfo.PlayerData.Name;
        }
    }
}
