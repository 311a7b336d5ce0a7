using UnityEngine;
using UnityEngine.UI;

// Shows in the shop why the last purchase failed.
public class ShopSyncErrorMessage : MonoBehaviour
{
    public void SetText(string text)
    {
        var label = GetComponentInChildren<Text>(true);
        label.text = Translator.Get(text);
        label.enabled = true;
    }
}
