/*
 * Shows a text alert with show and hide animator triggers and a blocked-content sound, then hides
 * it after a delay. Display starts a HideAfter coroutine and keeps it in _coroutine. Hide clears
 * that field, so the next Display plays the show trigger again. A repeat call while the alert is
 * visible only restarts the delay. With displayWait, a Panel and an animated waiting text stay
 * visible until Hide deactivates them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AlertTool : MonoBehaviour
{
    private Text _text;
    private Animator _animator;
    /// <summary>
    /// Null while no alert is showing; otherwise it holds the pending auto-hide coroutine.
    /// </summary>
    Coroutine _coroutine;

    void Start()
    {
        _text = GetComponentInChildren<Text>();
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Searches the scene on every call and returns the first active instance it finds.
    /// </summary>
    public static AlertTool Current()
    {
        return FindObjectOfType<AlertTool>();
    }

    //Affichage de l'alerte avec gestion de la durée
    public void Display(string text, float pause = 0, bool displayWait = false)
    {
        SoundEffectsManager.Current().Play("contenue bloqué");
        _text.text = text;
        // The show trigger fires only for a fresh alert; a new message on a visible alert replaces
        // the text and restarts the hide delay.
        if (_coroutine == null)
        {
            _animator.SetTrigger("afficher");
            _coroutine = StartCoroutine(HideAfter(pause));
        }
        else
        {
            StopCoroutine(_coroutine);
            _coroutine = StartCoroutine(HideAfter(pause));
        }
        if (displayWait) {
            transform.Find("Panel").gameObject.SetActive(true);
            StartCoroutine(DisplayWait());
        } else {
            transform.Find("Panel")?.gameObject.SetActive(false);
            transform.Find("attente")?.gameObject.SetActive(false);
        }
    }

    //Masquage de l'alerte
    public void Hide()
    {
        // Resetting _coroutine to null is what lets the next Display play the show animation
        // again.
        _animator.SetTrigger("masquer");
        StopCoroutine(_coroutine);
        _coroutine = null;
        transform.Find("attente")?.gameObject.SetActive(false);
        transform.Find("Panel")?.gameObject.SetActive(false);
    }

    private IEnumerator DisplayWait() {
        var go = transform.Find("attente").gameObject;
        go.SetActive(true);
        var textComp = go.GetComponent<Text>();
        // Every half second the text goes ".", "..", "..."; a fourth dot makes the length 4, which
        // clears it. The loop ends once Hide deactivates the object.
        while (go.activeSelf) {
            yield return new WaitForSeconds(0.5f);
            textComp.text += ".";
            if (textComp.text.Length > 3) textComp.text = string.Empty;
        }
    }

    private IEnumerator HideAfter(float pause)
    {
        yield return new WaitForSeconds(pause);
        Hide();
    }
}
