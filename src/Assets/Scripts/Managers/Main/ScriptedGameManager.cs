/*
 * A GameManager for scripted tutorial play. DisplayInstructions pauses the turn timer and swaps
 * the in-game dragon for a tutorial dragon. On first display the dragon fades in before the text
 * and panel appear. HideInstructions reverses all of this and resumes the timer. The dragon, panel
 * and text are looked up by name on each access.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptedGameManager : GameManager
{
    public int step;
    private GameObject GameSpeaker => Player1.transform.Find("Dragon").gameObject;
    private GameObject Speaker => GameObject.Find("Dynamic Canvas").transform.Find("TutorialDragon").gameObject;
    private GameObject Panel => GameObject.Find("Dynamic Canvas").transform.Find("TutorialInstructions").gameObject;
    protected TypingText Text => Panel.GetComponentInChildren<TypingText>(true);

    protected List<Instruction> instructions;

    protected Instruction prevInstruction;

    protected override void Start()
    {
        base.Start();
        this.timer.maxTime = 6000;
    }

    protected void HideInstructions()
    {
        this.timer.enabled = true;
        prevInstruction = null;
        this.Panel.SetActive(false);
        GetComponent<HandManager>().Stop();
        GameSpeaker.SetActive(true);
        Speaker.SetActive(false);
    }

    protected void DisplayInstructions(Instruction instruction)
    {
        this.timer.enabled = false;
        // Any earlier hand is stopped first so that at most one pointer animates.
        GetComponent<HandManager>().Stop();
        GameSpeaker.SetActive(false);

        // When the speaker is hidden, the text is set and the panel shown only after the fade-in
        // finishes; when it is already visible, the text is replaced at once.
        if(!Speaker.activeSelf)
        {
            Speaker.AddComponent<FadeIn>();
            Speaker.GetComponent<FadeIn>().fadeSpeed = 3f;
            Speaker.GetComponent<FadeIn>().callBack = () =>
            {
                Text.SetText(Translator.Get(instruction.Text));
                Panel.SetActive(true);
            };
            Speaker.SetActive(true);
        }
        else
        {
            Text.SetText(Translator.Get(instruction.Text));
        }

        if(instruction.StartHand != null && instruction.EndHand != null)
        {
            // The hand appears only when both points are set, and it waves without simulating a
            // click.
            GetComponent<HandManager>().Show(instruction.StartHand.Value, instruction.EndHand.Value, false);
        }
    }

    protected class Instruction
    {
        public string Text {get;set;}
        public Vector3? StartHand {get;set;}
        public Vector3? EndHand {get;set;}
    }
}
