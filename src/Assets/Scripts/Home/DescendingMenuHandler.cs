/*
 * Slides a panel in and out by animating its RectTransform anchors. Enabling the object starts the
 * slide towards the enabled anchors and fires callback on arrival. Disable slides back to the
 * disabled anchors and then deactivates the object. The two flags are read each frame in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescendingMenuHandler : MonoBehaviour
{
    public RectTransform content;
    public float speed;
    public Vector2 anchorMinDisabled;
    public Vector2 anchorMaxDisabled;
    public Vector2 anchorMinEnabled;
    public Vector2 anchorMaxEnabled;
    public bool enabling;
    public bool disabling;
    /// <summary>
    /// Invoked only after the slide-in finishes, never after the slide-out.
    /// </summary>
    public System.Action callback;
    void Start()
    {
        // Places the panel at its hidden position before the first slide-in.
        content.anchorMin = anchorMinDisabled;
        content.anchorMax = anchorMaxDisabled;
    }

    void OnEnable()
    {
        this.enabling = true;
        SoundEffectsManager.Current().Play("panneau in game");
    }

    public void Disable()
    {
        this.disabling = true;
        SoundEffectsManager.Current().Play("panneau in game");
    }

    void Update()
    {
        if (this.enabling)
        {
            // speed is a fixed step in anchor units per frame, not scaled by frame time.
            content.anchorMin = Vector2.MoveTowards(content.anchorMin, anchorMinEnabled, speed);
            content.anchorMax = Vector2.MoveTowards(content.anchorMax, anchorMaxEnabled, speed);

            // Exact equality works because MoveTowards lands exactly on the target once it is
            // within one step.
            if (content.anchorMin == anchorMinEnabled && content.anchorMax == anchorMaxEnabled)
            {
                this.enabling = false;
                if (callback != null)
                {
                    callback();
                }
            }
        }
        else if (this.disabling)
        {
            content.anchorMin = Vector2.MoveTowards(content.anchorMin, anchorMinDisabled, speed);
            content.anchorMax = Vector2.MoveTowards(content.anchorMax, anchorMaxDisabled, speed);

            if (content.anchorMin == anchorMinDisabled && content.anchorMax == anchorMaxDisabled)
            {
                this.disabling = false;
                // Deactivating the object means a later SetActive(true) runs OnEnable again and
                // restarts the slide-in.
                gameObject.SetActive(false);
            }
        }
    }
}
