/*
 * Team selection screen: it loads the saved team, replaces each placeholder with that hero's
 * selection prefab, and lets a tap pick a slot. Picking a slot lights its frame and points the
 * hero scroller at the slot's hero. SelectHero puts the chosen hero in the selected slot. If a
 * slot already holds a hero with the same CristalPrefabName, the selected slot's previous hero
 * moves there. Each change rebuilds the affected placeholder and writes the team's hero ids back
 * to PlayerData.
 */
using System.Linq;
using UnityEngine;

public class TeamManager : MonoBehaviour
{
    public HeroScroller heroScroller;
    public HeroData[] heroes;
    public Transform[] placeHolders;
    public int selectedIndex;
    private bool _IsInitialized;
    /// <summary>
    /// heroes and placeHolders share indexes, so placeHolders needs at least as many entries as the
    /// team.
    /// </summary>
    protected virtual void Start()
    {
        heroes = PlayerInfo.PlayerData.TeamHeroes;
        InitializePrefabs();
    }
    void Update()
    {
        // The first selection waits for the first Update, which runs after Start has put in the
        // new placeholders.
        if(!_IsInitialized)
        {
            _IsInitialized = true;
            SearchForHero(placeHolders[0]);
        }

        Vector3? buttonDownPosition = InputManager.GetButtonDownPosition();
        if (buttonDownPosition.HasValue)
        {
            // A zero-direction raycast hits the collider under the pressed point, and only
            // colliders whose transform is a current placeholder count.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(buttonDownPosition.Value), Vector2.zero);

            if (hit.collider != null)
            {
                Transform placeHolder = hit.collider.transform;
                if (placeHolder != null && placeHolders.Contains(placeHolder))
                {
                    SearchForHero(placeHolder);
                }
            }
        }
    }
    void SearchForHero(Transform placeHolder)
    {
        // The old slot's light goes off before selectedIndex changes.
        placeHolders[selectedIndex].Find("Frame").Find("Light").gameObject.SetActive(false);
        // First throws if placeHolder is not in the array.
        selectedIndex = placeHolders.Select((t, i) => new {index = i, transform = t}).First(x => x.transform == placeHolder).index;
        heroScroller.SelectHero(heroes[selectedIndex].Id);
        heroScroller.transform.Find("Content").gameObject.SetActive(true);
        placeHolders[selectedIndex].Find("Frame").Find("Light").gameObject.SetActive(true);
    }
    protected void InitializePrefabs()
    {
        for (int i = 0; i < heroes.Length; i++)
        {
            HeroData hero = heroes[i];
            GameObject newPlaceHolder = PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Selection/Team/{0}", hero.PrefabName), transform);
            newPlaceHolder.transform.localPosition = placeHolders[i].localPosition;
            // The array entry is replaced so that later hit tests and Find calls reach the new
            // prefab.
            Destroy(placeHolders[i].gameObject);
            placeHolders[i] = newPlaceHolder.transform;
        }
    }
    public void SelectHero(HeroData hero)
    {
        for (int i = 0; i < heroes.Length; i++)
        {
            if (heroes[i].CristalPrefabName == hero.CristalPrefabName)
            {
                // This moves the currently selected hero, unlit, into the matching slot; when that
                // slot is the selected one, the call below overwrites it.
                SelectHero(heroes[selectedIndex], i, false);
            }
        }

        SelectHero(hero, selectedIndex, true);
    }
    private void SelectHero(HeroData hero, int index, bool active)
    {
        heroes[index] = hero;
        GameObject newPlaceHolder = PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Selection/Team/{0}", hero.PrefabName), transform);
        newPlaceHolder.transform.localPosition = placeHolders[index].localPosition;
        newPlaceHolder.transform.Find("Frame").Find("Light").gameObject.SetActive(active);
        Destroy(placeHolders[index].gameObject);
        placeHolders[index] = newPlaceHolder.transform;
        // Data is saved on every slot change, so a move into another slot saves twice.
        SaveData();
    }
    protected virtual void SaveData()
    {
        PlayerInfo.PlayerData.TeamHeroIds = heroes.Select(h => h.Id).ToArray();
    }
}
