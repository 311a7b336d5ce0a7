/*
 * Shows the end-of-match panel: Display picks the Reward or No Reward child and fills its texts.
 * The Second Chance child offers a choice between paying to continue the match and declining to
 * see the defeat screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class VictoryPanel : MonoBehaviour
{

    public Sprite next;

    private Transform _panel;

	public void Display(string infoText, int reward, bool canGoNext)
    {
        if (reward > 0)
        {
            _panel = transform.Find("Reward");
        } else
        {
            _panel = transform.Find("No Reward");
        }
        _panel.FindChildRecursively("Info Text").GetComponent<Text>().text = infoText;

        // The amount is written only on the reward panel, which is the one chosen above when
        // reward is positive.
        if (reward > 0)
        {
            _panel.FindChildRecursively("Amount").GetComponent<Text>().text = reward.ToString();
        }

        // The next icon gets the next sprite and a white tint only when moving on is allowed;
        // otherwise it keeps its look from the scene.
        if (canGoNext)
        {
            Image nextIcon = _panel.FindChildRecursively("Next Icon").GetComponent<Image>();

            nextIcon.sprite = next;
            nextIcon.color = Color.white;
        }
        
        GetComponent<Image>().enabled = true;
        _panel.gameObject.SetActive(true);
    }

    public void DisplaySecondChance()
    {
        GetComponent<Image>().enabled = true;
        transform.Find("Second Chance").gameObject.SetActive(true);
    }

    public void DisplayPanel() {
        transform.Find("Second Chance").GetComponent<Animator>().SetTrigger("Hide");
        FindObjectOfType<GameManager>().enabled = true;
        // DisplayDefeat is deferred to the end of the frame, after the GameManager was re-enabled
        // above.
        this.ExecuteAfterEndOfFrame(() => FindObjectOfType<GameManager>().DisplayDefeat());
    }

    public void UseSecondChance()
    {
        GetComponent<Image>().enabled = false;
        // Continuing costs 60 money, taken before syncing the player data and resuming the match.
        PlayerInfo.PlayerData.CurrentMoney -= 60;
        SyncManager.Current().SyncCurrentData(true, null);
        transform.Find("Second Chance").GetComponent<Animator>().SetTrigger("Hide");
        FindObjectOfType<GameManager>().Continue();
    }
}
