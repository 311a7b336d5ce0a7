/*
 * Drives the startup screen: after the intro animation it fetches the server's version, stops on
 * the loading panel when the server's number is higher than the app's, and otherwise syncs player
 * data to pick the next swipe-menu page or load home. The public methods move between numbered
 * menu pages, focus the name input, store and sync the entered name, and force a reconnect whose
 * callback either shows page 5 or loads home.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.SceneManagement;

public class PreloadManager : MonoBehaviour
{
    static Action uiInitContinuation;
    static Action uiShowContinuation;
    static Action<bool, string> alertContinuation;

    void Start()
    {
        StartCoroutine(Sync());
    }

    public void Init(float speed)
    {
        // auto login
        SyncManager.Current().SyncCurrentData((success, message) =>
        {
            // A missing name sends the player to page 1 whatever the sync result; only a named
            // player is judged by success, going home on success and to page 2 on failure.
            if (string.IsNullOrEmpty(PlayerInfo.PlayerData.Name))
            {
                GetComponent<HorizontalSwipingMenu>().MoveTo(1, speed);
                Navigation.Current().DisplayLoadingPanel(false);
            }
            else if (success)
            {
                Navigation.Current().LoadHome();
            }
            else
            {
                GetComponent<HorizontalSwipingMenu>().MoveTo(2, speed);
                Navigation.Current().DisplayLoadingPanel(false);
            }
        });
    }
    IEnumerator Sync()
    {
        WWW client = new WWW(Globals.SERVER_BASE_URL + "api/Values");

        var intro = FindObjectOfType<IntroAnimationHandler>();

        yield return intro.WaitForEndOfAnimation();
        // Waits until the version request finishes before reading its text.
        yield return (object)client ?? new WaitForSeconds(1);
        try
        {
            // Both values are parsed as JSON floats, so a server reply of 2 against an app version
            // of 1.5 takes the update branch; text that is not a number, such as a three-part
            // version, throws and lands in the catch, which carries on as if no update were
            // needed.
            float serverVersion = JsonConvert.DeserializeObject<float>(client.text);
            float clientVersion = JsonConvert.DeserializeObject<float>(Application.version);
            if (serverVersion > clientVersion)
            { // Update required
                Navigation.Current().DisplayLoadingPanel(false);
            }
            else
            {
                Init(1000);
            }
        }
        catch
        {
            Init(1000);
        }
    }

    public void OpenMarket()
    {
        Application.OpenURL("market://details?id=com.QuabeDor.CristalWar");
        Application.Quit();
    }

    public void ForceReconnect(bool loadHome)
    {
        AlertTool.Current().Display(Translator.Get("[wakingserver]"), 30, true);
        // Page 5 is the default destination; passing loadHome swaps it for LoadHome.
        Action callback = delegate { AlertTool.Current().Hide(); GetComponent<HorizontalSwipingMenu>().MoveTo(5); };
        if (loadHome)
        {
            callback = delegate { AlertTool.Current().Hide(); Navigation.Current().LoadHome(); };
        }
        SyncManager.Current().ForceReconnect(callback);

    }

    public void FocusInput()
    {

        // After one second, selects the first InputField found and simulates a pointer click on it
        // so it takes focus.
        this.ExecuteAfter(delegate
        {
            var input = FindObjectOfType<UnityEngine.UI.InputField>();
            EventSystem.current.SetSelectedGameObject(input.gameObject, null);
            input.OnPointerClick(new PointerEventData(EventSystem.current));
        }, 1.0f);

    }


    public void Validate(string name)
    {
        PlayerInfo.PlayerData.Name = name;
        SyncManager.Current().SyncCurrentData(false, null);

        if (SyncManager.Current().IsConnected)
        {
            SyncManager.Current().SyncCurrentData((success, message) =>
           {

               if (!success)
               {
                   // Only these two failure messages reach the player, as a translated alert;
                   // other failures stay silent.
                   if (message == "401 Unauthorized" || message == "409 Conflict")
                   {
                       AlertTool.Current().Display(Translator.Get(message), 3, false);
                   }
               }
           });
        }
    }

    public void MoveToLastStep()
    {
        if (SyncManager.Current().IsConnected)
        {
            GetComponent<HorizontalSwipingMenu>().MoveTo(5);
        }
        else
        {
            GetComponent<HorizontalSwipingMenu>().MoveTo(4);
        }

    }

    public void CheckNameThenLoadHome()
    {
        if (string.IsNullOrEmpty(PlayerInfo.PlayerData.Name))
        {
            GetComponent<HorizontalSwipingMenu>().MoveTo(3, 2);
            FocusInput();
        }
        else
        {
            Navigation.Current().LoadHome();
        }
    }


}
