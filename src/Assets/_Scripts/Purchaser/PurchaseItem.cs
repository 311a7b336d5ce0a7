/*
 * UI row for one store product. Set fills the title, description and cost texts and binds the
 * button to a single purchase callback, and Clear blanks the texts and unbinds the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour
{
    public Text title;
    public Text desc;
    public Text cost;
    public Button button;

    public void Set(string title, string desc, string cost, Action purchaseAction)
    {
        Debug.Log($"Updating purchase item {title}");
        this.title.text = title;
        this.desc.text = desc;
        this.cost.text = cost;

        // Removing the old listeners first keeps a reused row from also firing the callbacks of
        // earlier products.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            purchaseAction.Invoke();
        });
    }

    public void Clear()
    {
        title.text = string.Empty;
        desc.text = string.Empty;
        cost.text = string.Empty;

        button.onClick.RemoveAllListeners();
    }
}
