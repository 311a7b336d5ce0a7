using System;
using UnityEngine;
using UnityEngine.UI;

// A yes/no dialog: its child "Panel" holds the message Text and the buttons "Yes" and "No"
// (wired to Yes() and No()); with centerButton only the centred "Yes" button shows.
public class WarningTool : MonoBehaviour
{
    private Action _yes;
    private Action _no;

    public static WarningTool Current()
    {
        return FindObjectOfType<WarningTool>();
    }

    public void Display(string text, Action yes, bool centerButton = false, Action direRien = null)
    {
        SoundEffectsManager.Current().Play("panneau selection");
        _yes = yes;
        _no = direRien;
        var panel = transform.Find("Panel");
        panel.gameObject.SetActive(true);
        panel.GetComponentInChildren<Text>().text = text;
        panel.Find("No").gameObject.SetActive(!centerButton);
    }

    public void Yes()
    {
        Close(_yes);
    }

    public void No()
    {
        Close(_no);
    }

    private void Close(Action action)
    {
        transform.Find("Panel").gameObject.SetActive(false);
        _yes = _no = null;
        action?.Invoke();
    }
}
