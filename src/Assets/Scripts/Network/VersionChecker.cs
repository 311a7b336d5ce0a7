/*
 * Asks the server for its version at Start and polls that request in Update. When the reply,
 * stripped of quotes, is non-empty and differs from Application.version, it enables its Text as
 * the outdated-version warning that NetworkSync checks before online play.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionChecker : MonoBehaviour
{
    public Text Text;
    private WWW _client; // The client that holds our request
    public bool Error;

    public void OpenUpdatePage ()
    {
        Application.OpenURL("market://details?id=com.QuabeDor.CristalWar");
    }

    void Start ()
    {
        // Error stays true until a reply arrives that matches or is empty, so a failed request
        // leaves it set.
        Error = true;
        Text = GetComponent<Text>();
        Text.enabled = false;

        CheckServer();
    }

    public void CheckServer ()
    {
        _client = new WWW(Globals.SERVER_BASE_URL + "api/Values");
    }

    // Check for server response
    void Update () {
        if (_client != null && _client.isDone) // If client is not null and it's done with the request
        {
            if (string.IsNullOrEmpty(_client.error))
            {
                var serverVersion = _client.text.Replace("\"", string.Empty);
                if (!string.IsNullOrEmpty(serverVersion) && serverVersion != Application.version)
                {
                    Error = true;
                    Text.enabled = true;
                }
                else
                {
                    Error = false;
                }
            }

            _client = null;
        }
    }
}
