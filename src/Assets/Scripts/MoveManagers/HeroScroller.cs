/*
 * Horizontal hero picker built from the player's active heroes. Start spawns a placeholder per
 * hero clone inside Content, spaced heroSpacing apart. Each frame, Update clamps the scroll within
 * range, handles taps, and otherwise selects whichever placeholder sits near world x = 0.
 * DisplayHero lights the selected placeholder, can centre it, and refreshes the info panel.
 * SelectCurrentHero hands selectedHero to the TeamManager.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HeroScroller : MonoBehaviour
{
    public Transform[] placeHolders;
    public HeroData[] heroes;
    public HeroData selectedHero;
    public Transform selectedPlaceHolder;
    public Transform clickedPlaceHolder;
    public Transform content;
    public float heroSpacing;
    public bool isMoving;
    public Vector3? mousePosition;
    public TeamManager teamManager;
    public float deltaX;
    public Transform info;

    private void Start()
    {
        // Heroes are cloned, so flags changed here such as IsActive affect only these copies. The
        // indices of heroes and placeHolders match one to one.
        heroes = PlayerInfo.PlayerData.AllHeroes.Where(h => h.IsActive).Select(h => h.Clone()).ToArray();
        placeHolders = new Transform[heroes.Length];
        for (var i = 0; i < heroes.Length; i++)
        {
            var hero = heroes[i];
            var newPlaceholder = PrefabManager.Instantiate<GameObject>($"Prefabs/Selection/Scroller/{hero.PrefabName}", transform.Find("Content"));
            newPlaceholder.transform.localPosition = Vector2.right * heroSpacing * i;
            placeHolders[i] = newPlaceholder.transform;
        }
    }

    private void Update()
    {
        // Overscroll past either end snaps back only when no drag is in progress. The allowed
        // range is from deltaX - heroSpacing × (count - 1) up to deltaX.
        if (content.localPosition.x > deltaX)
        {
            if (InputManager.GetMovingPosition() == null)
            {
                content.localPosition = new Vector3(deltaX, content.localPosition.y, content.localPosition.z);
            }
        }

        if (content.localPosition.x < deltaX - heroSpacing * (heroes.Length - 1))
        {
            if (InputManager.GetMovingPosition() == null)
            {
                content.localPosition = new Vector3(deltaX - heroSpacing * (heroes.Length - 1), content.localPosition.y, content.localPosition.z);
            }
        }

        var mousePosition = InputManager.GetButtonDownPosition();

        if (mousePosition != null)
        {
            var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePosition.Value), Vector2.zero);

            if (hit.collider != null && hit.collider.gameObject != null && placeHolders.Contains(hit.collider.gameObject.transform))
            {
                clickedPlaceHolder = hit.collider.gameObject.transform;
                // A press on a placeholder counts as a tap only if the release comes within 0.1 s
                // of real time, before CancelSelection clears clickedPlaceHolder. Longer presses
                // are treated as scrolls.
                StartCoroutine(CancelSelection());
            }
            else
            {
                clickedPlaceHolder = null;
            }
        }
        else if (InputManager.GetMovingPosition() == null && clickedPlaceHolder != null)
        {
            selectedPlaceHolder = clickedPlaceHolder;
            DisplayHero(true, true);
        }
        else
        {
            // While scrolling, the first placeholder whose world x lies strictly between -1 and 1
            // becomes selected without moving the content.
            var firstPlaceHolder = placeHolders.FirstOrDefault(t => t.position.x > -1 && t.position.x < 1);
            if (firstPlaceHolder != null && firstPlaceHolder != selectedPlaceHolder)
            {
                selectedPlaceHolder = firstPlaceHolder;
                DisplayHero(false, false);
            }
        }
    }

    public void SelectCurrentHero()
    {
        teamManager.SelectHero(selectedHero);
    }

    public void SelectHero(int id)
    {
        // If no hero has this id, the previous placeholder stays selected and is re-centred.
        for (var i = 0; i < heroes.Length; i++)
        {
            var hero = heroes[i];
            if (hero.Id == id)
            {
                selectedHero = hero;
                selectedPlaceHolder = placeHolders[i];
                break;
            }
        }
        DisplayHero(true, false);
    }

    private IEnumerator CancelSelection()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        clickedPlaceHolder = null;
    }

    /// <summary>
    /// Greys out and deactivates every hero that shares a crystal prefab or a name with a team
    /// member in another slot. The currently selected slot is skipped so its own hero remains
    /// choosable.
    /// </summary>
    private void ApplyRules()
    {
        for (var i = 0; i < heroes.Length; i++)
        {
            var hero = heroes[i];
            hero.IsActive = true;
            placeHolders[i].GetComponent<Image>().color = Color.white;

            for (var j = 0; j < teamManager.heroes.Length; j++)
            {
                if (j != teamManager.selectedIndex)
                {
                    var teamHero = teamManager.heroes[j];
                    if (teamHero.CristalPrefabName == hero.CristalPrefabName || teamHero.Name == hero.Name)
                    {
                        hero.IsActive = false;
                        placeHolders[i].GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
                    }
                }
            }
        }
    }

    private void DisplayHero(bool move, bool keepVelocity)
    {
        for (var i = 0; i < placeHolders.Length; i++)
        {
            if (placeHolders[i] == selectedPlaceHolder)
            {
                selectedHero = heroes[i];
                placeHolders[i].Find("Light").gameObject.SetActive(true);
            }
            else
            {
                placeHolders[i].Find("Light").gameObject.SetActive(false);
            }
        }

        if (move)
        {
            // Content x becomes deltaX minus the placeholder's offset: with spacing 2 and the
            // fourth hero at x = 6, content sits at deltaX - 6 and that hero lands on deltaX.
            content.transform.localPosition = new Vector3(deltaX - selectedPlaceHolder.localPosition.x, content.transform.localPosition.y, content.transform.localPosition.z);
            if (!keepVelocity)
            {
                // A zero velocity stops the ScrollRect's inertia from carrying the content away
                // from the centred hero.
                content.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
            }
        }

        DisplayHeroInfo();
    }

    private void DisplayHeroInfo()
    {
        info.Find("Name").GetComponent<Text>().text = $"{selectedHero.Name} ({selectedHero.Class})";
        info.Find("Level").GetComponent<Text>().text = $"Niv. {selectedHero.Level}";
        info.Find("Special1").GetComponent<Text>().text = selectedHero.SpecialOne;
        info.Find("Health").GetComponent<Text>().text = Globals.GetValueString(selectedHero.MaxLife);
        info.Find("Power").GetComponent<Text>().text = selectedHero.Power.ToString();
        info.Find("MaxPower").GetComponent<Text>().text = Globals.GetValueString(selectedHero.MaxPower);
        info.Find("MaxPower").GetComponent<Text>().text = Globals.GetValueString(selectedHero.MaxPower);
        info.Find("ChooseHero").GetComponentInChildren<Text>().text = $"Choisir {selectedHero.Name}";
    }
}
