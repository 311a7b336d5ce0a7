/*
 * Joins online play by syncing the current data through SyncManager. The callback then shows the
 * translated failure message, shows a download warning when VersionChecker's Text is enabled, or
 * marks AI as networked and loads the hero selection level. The error Text is found by name in
 * Start, so JoinOnline relies on Start having run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkSync : MonoBehaviour
{
    private Text _errors;

    public VersionChecker VersionChecker;

    private void Start ()
    {
        var errorsObject = GameObject.Find("Errors");
        if (errorsObject != null)
        {
            _errors = errorsObject.GetComponent<Text>();
        }
    }

    public void JoinOnline ()
    {
        // Hides any earlier error first, so only the outcome of this sync is shown.
        _errors.enabled = false;

        SyncManager.Current().SyncCurrentData(true, (success, message) =>
        {
            if (!success)
            {
                _errors.text = Translator.Get(message);
                _errors.enabled = true;
            }
            else
            {
                //Si on a pas la version à jour
                if (VersionChecker.Text.enabled)
                {
                    _errors.text = "Vous devez télécharger la dernière version pour jouer en ligne !";
                    _errors.enabled = true;
                }
                else
                {
                    AIManager.IsNetwork = true;
                    ButtonHandler.StaticLoadHeroSelectionLevel("1PlayerTraining");
                }
            }
        });
    }
}
