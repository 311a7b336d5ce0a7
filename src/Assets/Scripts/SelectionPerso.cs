/*
 * Drives the team and dragon selection screen for the player or a guest, switched by the static
 * IsGuest. Guest choices go to GuestPlayer and are not synced; player choices go to
 * PlayerInfo.PlayerData and are synced through SyncManager. Outside training mode, Start locks
 * inactive heroes, powers and colors and replaces inactive selections. It then deduplicates
 * crystal colors with CheckTeam and shows each team member through Activate. GoNext moves on only
 * when every team slot holds a hero. Private helpers map hero names, crystal prefab names and
 * dragon ids to object names in the scene hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SelectionPerso : MonoBehaviour
{
    public Text Niveau;
    public Text PV;
    public Text PM;
    public Text PO;
    public Text Description;
    public Image[] BarresXp;
    public Transform imagesSources;
    public Transform boutonsHero;
    public Transform dragonSelectionne;
    public Transform boutonsPouvoir;
    public Transform boutonsCouleur;
    public Transform menuDragon;
    public Text pseudo;

    public static bool IsGuest { get; set; }

    private void Start()
    {
        BlockInactiveHeroes();
        BlockInactivePowers();
        BlockInactiveColors();

        bool mustGoNext = false;
        HeroData[] heroes = IsGuest ? GuestPlayer.GuestTeam : PlayerInfo.PlayerData.TeamHeroes;
        // In training mode, nothing is replaced here and nothing is locked.
        if (!ArcadeLevelManager.isTrainingMode)
        {
            if (!PlayerInfo.PlayerData.SelectedDragonColor.IsActive)
            {
                mustGoNext = true;
                // An inactive color or power is replaced by the first active one, or by null if
                // none is active.
                PlayerInfo.PlayerData.SelectedDragonColor = PlayerInfo.PlayerData.AllDragonsColor.FirstOrDefault(c => c.IsActive);
            }
            if (!PlayerInfo.PlayerData.SelectedDragonPower.IsActive)
            {
                mustGoNext = true;
                PlayerInfo.PlayerData.SelectedDragonPower = PlayerInfo.PlayerData.AllDragonsPower.FirstOrDefault(c => c.IsActive);
            }

            for (int i = 0; i < heroes.Length; i++)
            {
                // An empty slot gives null, which is not false, so it is skipped; an inactive
                // hero's id is set to -1.
                if (heroes[i]?.IsActive == false)
                {
                    mustGoNext = true;
                    if (IsGuest)
                    {
                        GuestPlayer.GuestTeamHeroIds[i] = -1;
                    }
                    else
                    {
                        PlayerInfo.PlayerData.TeamHeroIds[i] = -1;
                    }
                }
            }
        }
        // When any selection was replaced, Navigation.Current().LoadCurrent() is called; the rest
        // of Start still runs afterwards.
        if (mustGoNext)
        {
            Navigation.Current().LoadCurrent();
        }

        // Called without an index, so the first hero holding each crystal keeps it and later
        // duplicates are cleared.
        CheckTeam(heroes);
        for (int i = 0; i < heroes.Length; i++)
        {
            // Activate takes a 1-based index.
            Activate(i + 1, heroes[i]);
        }

        if (IsGuest)
        {
            // A guest starts from the player's current dragon color and power.
            GuestPlayer.SelectedDragonColor = PlayerInfo.PlayerData.SelectedDragonColor;
            GuestPlayer.SelectedDragonPower = PlayerInfo.PlayerData.SelectedDragonPower;
            pseudo.text = Translator.Get("[Guest]");
        }
        else
        {
            pseudo.text = PlayerInfo.PlayerData.Name;
        }

        // With AIManager.UseItems off, both the player's and the guest's item choice are cleared.
        if (!AIManager.UseItems)
        {
            PlayerInfo.PlayerData.SelectedItem = null;
            GuestPlayer.SelectedItem = null;
        }

        // Turns on the preview objects named after the selected color and power; an id with no
        // case in the helpers throws NotImplementedException.
        dragonSelectionne.FindChildRecursively($"mask dragon {GetColorName(PlayerInfo.PlayerData.SelectedDragonColor)}").gameObject.SetActive(true);
        dragonSelectionne.FindChildRecursively($"{GetPowerName(PlayerInfo.PlayerData.SelectedDragonPower)}").gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the stats of the hero with this id; Single throws unless exactly one hero has it.
    /// Every XP bar gets the same fill: OnGoingXP divided by NextLevelXP.
    /// </summary>
    public void ChoisirPerso(int identifiant)
    {
        HeroData hero = PlayerInfo.PlayerData.AllHeroes.Single(h => h.Id == identifiant);
        Niveau.text = hero.Level.ToString();
        PV.text = hero.MaxLife.ToString();
        PM.text = hero.Power.ToString();
        PO.text = hero.MaxPower.ToString();
        Description.text = hero.SpecialOne;
        foreach (Image bar in BarresXp)
        {
            bar.fillAmount = hero.OnGoingXP / hero.NextLevelXP;
        }
    }

    /// <summary>
    /// Each button set writes one team slot: 1 to 4 map to indices 0 to 3.
    /// </summary>
    public void SelectionnerPerso1(int id) => SelectionnerPerso(id, 0);
    public void SelectionnerPerso2(int id) => SelectionnerPerso(id, 1);
    public void SelectionnerPerso3(int id) => SelectionnerPerso(id, 2);
    public void SelectionnerPerso4(int id) => SelectionnerPerso(id, 3);

    /// <summary>
    /// FirstOrDefault leaves the selection null when no color has this id; only the player's choice
    /// is synced.
    /// </summary>
    public void SelectionnerCouleur(int identifiant)
    {
        if (IsGuest)
        {
            GuestPlayer.SelectedDragonColor = PlayerInfo.PlayerData.AllDragonsColor.FirstOrDefault(c => c.Id == identifiant);
        }
        else
        {
            PlayerInfo.PlayerData.SelectedDragonColor = PlayerInfo.PlayerData.AllDragonsColor.FirstOrDefault(c => c.Id == identifiant);
            SyncManager.Current().SyncCurrentData();
        }
    }

    /// <summary>
    /// Same as SelectionnerCouleur, for dragon powers.
    /// </summary>
    public void SelectionnerPouvoir(int identifiant)
    {
        if (IsGuest)
        {
            GuestPlayer.SelectedDragonPower = PlayerInfo.PlayerData.AllDragonsPower.FirstOrDefault(c => c.Id == identifiant);
        }
        else
        {
            PlayerInfo.PlayerData.SelectedDragonPower = PlayerInfo.PlayerData.AllDragonsPower.FirstOrDefault(c => c.Id == identifiant);
            SyncManager.Current().SyncCurrentData();
        }
    }
    
    public void GoNext()
    {
        // Parses as IsGuest ? guest check : ((false || !IsGuest) ? player check : false), so only
        // the active team is checked for empty slots.
        bool hasIncompleteTeam = IsGuest ? GuestPlayer.GuestTeam.Any(h => h == null) : false || !IsGuest ? PlayerInfo.PlayerData.TeamHeroes.Any(h => h == null) : false;
        if (hasIncompleteTeam)
        {
            AlertTool.Current().Display(Translator.Get("[IncompleteTeam]"));
        }
        else
        {
            Navigation.Current().LoadNext();
        }
    }

    /// <summary>
    /// Writes the id into the team slot, then lets this slot win any crystal clash, so other slots
    /// with the same crystal are cleared to -1.
    /// </summary>
    private void SelectionnerPerso(int id, int index)
    {
        if (IsGuest)
        {
            GuestPlayer.GuestTeamHeroIds[index] = id;
            CheckTeam(GuestPlayer.GuestTeam, index);
        }
        else
        {
            PlayerInfo.PlayerData.TeamHeroIds[index] = id;
            CheckTeam(PlayerInfo.PlayerData.TeamHeroes, index);
            SyncManager.Current().SyncCurrentData();
        }
    }

    /// <summary>
    /// Each inactive color gets its "Button {Id}" disabled and a lock prefab placed on the matching
    /// "mask dragon {color} (1)" object in menuDragon.
    /// </summary>
    private void BlockInactiveColors()
    {
        if (!ArcadeLevelManager.isTrainingMode)
        {
            foreach (var color in PlayerInfo.PlayerData.AllDragonsColor)
            {
                if (!color.IsActive)
                {
                    Transform button = boutonsCouleur.Find($"Button {color.Id}");
                    button.GetComponent<Button>().interactable = false;
                    PrefabManager.Instantiate<GameObject>("Prefabs/Selection/Cadenas", menuDragon.FindChildRecursively($"mask dragon {GetColorName(color)} (1)"));
                }
            }
        }
    }

    /// <summary>
    /// Same as for colors, with the lock placed on "{power} (1)".
    /// </summary>
    private void BlockInactivePowers()
    {
        if (!ArcadeLevelManager.isTrainingMode)
        {
            foreach (var power in PlayerInfo.PlayerData.AllDragonsPower)
            {
                if (!power.IsActive)
                {
                    Transform button = boutonsPouvoir.Find($"Button {power.Id}");
                    button.GetComponent<Button>().interactable = false;
                    PrefabManager.Instantiate<GameObject>("Prefabs/Selection/Cadenas", menuDragon.FindChildRecursively($"{GetPowerName(power)} (1)"));
                }
            }
        }
    }

    /// <summary>
    /// Each inactive hero gets its button, found by hero and crystal name, disabled and a lock
    /// prefab placed on the button itself.
    /// </summary>
    private void BlockInactiveHeroes()
    {
        if (!ArcadeLevelManager.isTrainingMode)
        {
            foreach (var hero in PlayerInfo.PlayerData.AllHeroes)
            {
                if (!hero.IsActive)
                {
                    string name = GetButtonName(hero);
                    Transform button = boutonsHero.FindChildRecursively(name);
                    button.GetComponent<Button>().interactable = false;
                    PrefabManager.Instantiate<GameObject>("Prefabs/Selection/Cadenas", button);
                }
            }
        }
    }

    /// <summary>
    /// Keeps crystal colors unique in a team by setting the ids of clashing slots to -1. With an
    /// index, that slot claims its crystal first and must hold a hero. Example: crystals [Red,
    /// Blue, Red, empty] with index 2 start used as {Red}; slot 0 is cleared, Blue is added and the
    /// empty slot is skipped.
    /// </summary>
    private void CheckTeam(HeroData[] heroes, int? index = null)
    {
        List<string> usedColors = new List<string>();
        if (index != null)
        {
            usedColors.Add(heroes[index.Value].CristalPrefabName);
        }
        for (int i = 0; i < heroes.Length; i++)
        {
            if (i == index && index != null)
            {
                continue;
            }

            var prefabName = heroes[i]?.CristalPrefabName;
            if (prefabName == null)
            {
                continue;
            }

            if (usedColors.Contains(prefabName))
            {
                if (IsGuest)
                {
                    GuestPlayer.GuestTeamHeroIds[i] = -1;
                }
                else
                {
                    PlayerInfo.PlayerData.TeamHeroIds[i] = -1;
                }
            }
            else
            {
                usedColors.Add(prefabName);
            }
        }
    }

    /// <summary>
    /// Shows the portrait for a 1-based slot. Under "c {index}" it enables the color object, hides
    /// all its children, then shows the hero's child. Example: slot 2 with RedCristal and Borac
    /// enables "rougec 2" and its child "war".
    /// </summary>
    private void Activate(int index, HeroData hero)
    {
        if (hero == null)
        {
            return;
        }

        string colorName = GetColorCName(index, hero.CristalPrefabName);
        string heroName = GetHeroName(hero.Name);

        Transform imageSource = imagesSources.Find($"c {index}").Find(colorName);
        imageSource.gameObject.SetActive(true);
        imageSource.ToggleAllChilds(false);
        imageSource.Find(heroName).gameObject.SetActive(true);
    }

    /// <summary>
    /// E.g. Kahina with YellowCristal gives "Button pretresse jaune".
    /// </summary>
    private string GetButtonName(HeroData hero) => $"Button {GetFullHeroName(hero.Name)} {GetColorName(hero.CristalPrefabName)}";

    /// <summary>
    /// Maps power ids 1 to 5 to scene object names; any other id throws, so a new power needs a
    /// case here.
    /// </summary>
    private string GetPowerName(DragonPowerData selectedDragonPower)
    {
        switch (selectedDragonPower.Id)
        {
            case 1:
                return "bombe";
            case 2:
                return "montre";
            case 3:
                return "+1";
            case 4:
                return "revers";
            case 5:
                return "eclair";
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps color ids 1 to 5 to color words; any other id throws.
    /// </summary>
    private string GetColorName(DragonColorData dragonColorData)
    {
        switch (dragonColorData.Id)
        {
            case 1:
                return "jaune";
            case 2:
                return "rouge";
            case 3:
                return "bleu";
            case 4:
                return "violet";
            case 5:
                return "vert";
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps crystal prefab names to the same color words used for the dragon color ids.
    /// </summary>
    private string GetColorName(string cristalPrefabName)
    {
        switch (cristalPrefabName)
        {
            case "PurpleCristal":
                return "violet";
            case "BlueCristal":
                return "bleu";
            case "YellowCristal":
                return "jaune";
            case "RedCristal":
                return "rouge";
            case "GreenCristal":
                return "vert";
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Gives the color word with a "c {index}" suffix, e.g. "bleuc 3" for BlueCristal at index 3.
    /// </summary>
    private string GetColorCName(int index, string cristalPrefabName)
    {
        switch (cristalPrefabName)
        {
            case "PurpleCristal":
                return $"violetc {index}";
            case "BlueCristal":
                return $"bleuc {index}";
            case "YellowCristal":
                return $"jaunec {index}";
            case "RedCristal":
                return $"rougec {index}";
            case "GreenCristal":
                return $"vertc {index}";
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Portrait child names. They match GetFullHeroName except for Kahina, who gets "pre" here and
    /// "pretresse" in button names.
    /// </summary>
    private string GetHeroName(string name)
    {
        switch (name)
        {
            case "Ttalgi Namu":
                return "arbre";
            case "Con Khi":
                return "singe";
            case "Mistri":
                return "ingé";
            case "Kahina":
                return "pre";
            case "Borac":
                return "war";
            default:
                throw new NotImplementedException();
        }
    }

    private string GetFullHeroName(string name)
    {
        switch (name)
        {
            case "Ttalgi Namu":
                return "arbre";
            case "Con Khi":
                return "singe";
            case "Mistri":
                return "ingé";
            case "Kahina":
                return "pretresse";
            case "Borac":
                return "war";
            default:
                throw new NotImplementedException();
        }
    }
}
