/*
 * Tracks a drone's remaining charges and shows the count on every TextMesh child, which are cached
 * in Awake. When the charges reach zero, it invokes trigger and destroys its own GameObject. The
 * owner assigns trigger after creation.
 */
using System;
using UnityEngine;

public class MistriDrone : MonoBehaviour
{
    public Action trigger;
    public float charges;
    public float maxCharges;
    private TextMesh[] _texts;
    void Awake()
    {
        _texts = GetComponentsInChildren<TextMesh>();
    }
    public void SetCharges(int charges)
    {
        // Setting both values means the consumed fraction, 1 - charges / maxCharges, starts at 0.
        this.maxCharges = this.charges = charges;
        UpdateTexts();
    }
    public void ConsumeCharge()
    {
        // Stops an empty drone from going negative or triggering again through ConsumeCharge.
        if (this.charges <= 0) return;
        this.charges--;
        TryTrigger();
    }
    public void ConsumeAllCharges()
    {
        // Skips that guard, so the trigger is attempted even if the charges were already 0.
        this.charges = 0;
        TryTrigger();
    }
    private void TryTrigger()
    {
        UpdateTexts();
        if (this.charges <= 0 && this.gameObject != null)
        {
            trigger?.Invoke();
            Destroy(this.gameObject);
        }
    }
    private void UpdateTexts()
    {
        foreach (var text in _texts)
        {
            if (text != null)
            {
                text.text = this.charges.ToString();
            }
        }
    }

}
