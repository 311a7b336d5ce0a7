/*
 * UI row showing one quest's progress bar, description and reward, with a click handler added to
 * the Button on the same object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class QuestElement : MonoBehaviour
{
    public Image stepBackground;
    public Text stepNumber;
    public Text description;
    public Text reward;
    public void SetSteps(int current, int max)
    {
        // Casting to float avoids integer division, so 2 of 3 fills 0.667; a max of 0 gives NaN or
        // infinity.
        stepBackground.fillAmount = (float)current / max;
        stepNumber.text = $"{current} / {max}";
    }

    public void SetDesc(string desc)
    {
        description.text = desc;
    }

    public void SetReward(int amount)
    {
        reward.text = amount.ToString();
    }

    public void AddRewardEvent(UnityAction action)
    {
        // Adds to any existing listeners rather than replacing them.
        GetComponent<Button>().onClick.AddListener(action);
    }
}
