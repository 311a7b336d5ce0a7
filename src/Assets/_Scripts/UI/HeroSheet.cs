/*
 * Shows one hero's sheet and lets the player take talents, unlock the hero or reset talents. Get
 * finds the hero by id and calls DisplayHeroInfo, which fills the texts and bars and picks the
 * crystal-coloured panel. DisplayHeroInfo then calls DisplayTalents, which shades the seven talent
 * buttons, wires the unlock or reset button and ends with DisplayTalent(-1). DisplayTalent records
 * the selection and, through InitializeTalentInfo, enables the buy button that ChooseTalent
 * answers. All of these read baseTransform, so Start must run before Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HeroSheet : MonoBehaviour
{
    private HeroData _hero;
    /// <summary>
    /// Holds the id last passed to DisplayTalent: -1 for the special text, 0–6 for talents and 7–10
    /// for powers. ChooseTalent writes into NewTalents at this index.
    /// </summary>
    private int _selectedTalent;
    private Transform baseTransform;
    /// <summary>
    /// Crystals taken by ResetTalents. DisplayTalents checks the balance against this amount before
    /// offering the reset confirmation.
    /// </summary>
    private double _resetCost = 50d;

    /// <summary>
    /// Maps talent index 0–6 to the child name of that talent's button, which DisplayTalents looks
    /// up when shading the buttons.
    /// </summary>
    private Dictionary<int, string> _talents = new Dictionary<int, string>()
        {{0, "coeur j"}, {1, "coeur r"}, {2, "energie j"}, {3, "energie r"}, {4, "bras j"}, {5, "bras r"}, {6, "ailes"}};

    private double UnlockCost => 500d;

    private void Start()
    {
        baseTransform = transform.Find("fiche perso").Find("content");
    }

    public void Get(int heroId)
    {
        Debug.Log($"Getting hero {heroId}");
        SoundEffectsManager.Current().Play("panneau selection");
        // First throws InvalidOperationException if no hero in AllHeroes has this id, leaving
        // _hero as it was.
        _hero = PlayerInfo.PlayerData.AllHeroes.First(h => h.Id == heroId);
        DisplayHeroInfo();
    }

    public void ShowUnlockAlert()
    {
        string message;
        Action onOkay = null;
        var centerButton = false;
        // A balance equal to the cost is enough because the check is >=. Otherwise the alert's
        // okay action moves the vertical menu to page 4 instead of buying.
        if (PlayerInfo.PlayerData.CurrentMoney >= UnlockCost)
        {
            message = Translator.Get("[HeroBuyConf]", UnlockCost);
            onOkay = ConfirmUnlock;
            centerButton = false;
        }
        else
        {
            message = Translator.Get("[NotEnoughCrist]", UnlockCost);
            onOkay = () => FindObjectOfType<VerticalSwipingMenu>().MoveTo(4);
        }
        WarningTool.Current().Display(message, onOkay, centerButton);
    }

    public void ConfirmUnlock()
    {
        // The hero is activated and synced before the cost is subtracted. Get then redraws the
        // sheet, so the action button switches from unlock to reset.
        _hero.IsActive = true;
        SyncManager.Current().SyncHeroes();
        MoneyManager.Current().Add(-UnlockCost);
        Get(_hero.Id);
        // Searches children, including inactive ones, for the level display with this heroId.
        // SingleOrDefault throws if more than one matches.
        var hero = GetComponentsInChildren<HeroLevelDisplay>(true).SingleOrDefault(x => x.heroId == _hero.Id);
        hero.UpdateLevel();
    }

    public void DisplayHeroInfo()
    {
        //informations
        var txt = baseTransform.FindChildRecursively("nom perso").GetComponent<Text>();
        txt.text = _hero.Name;
        txt = baseTransform.FindChildRecursively("Niv chiffre").GetComponent<Text>();
        txt.text = _hero.Level.ToString();
        txt = baseTransform.FindChildRecursively("PV chiffre").GetComponent<Text>();
        txt.text = _hero.MaxLife.ToString();
        txt = baseTransform.FindChildRecursively("PM chiffre").GetComponent<Text>();
        txt.text = Math.Round(_hero.Power).ToString();
        txt = baseTransform.FindChildRecursively("PO chiffre").GetComponent<Text>();
        txt.text = _hero.MaxPower.ToString();
        txt = baseTransform.FindChildRecursively("talents chiffre").GetComponent<Text>();
        // Counts the points still free. For example, MaxTalents 3 with NewTalents summing to 1
        // gives 2, which is drawn in red through rich text; 0 or less is shown plain.
        var usableTalents = _hero.MaxTalents - _hero.NewTalents.Sum();
        txt.text = usableTalents > 0 ? $"<color=\"red\">{usableTalents}</color>" : usableTalents.ToString();
        txt.supportRichText = true;
        var xpBar = baseTransform.FindChildRecursively("barre xp fond");
        xpBar.GetComponent<Image>().fillAmount = _hero.OnGoingXP / _hero.NextLevelXP;
        xpBar.GetComponentInChildren<Text>().text = $"{_hero.OnGoingXP} / {_hero.NextLevelXP}";
        // Only the power-button group that pairs with the hero's Name is shown. Names are compared
        // exactly, so any other Name shows none of the five groups.
        var colorImages = baseTransform.Find("1 planche").Find("planches").Find("planche 1").Find("contenent").Find("boutons pouvoirs");
        colorImages.Find("boutons pouvoirs pretresse").gameObject.SetActive(_hero.Name == "Kahina");
        colorImages.Find("boutons pouvoirs war").gameObject.SetActive(_hero.Name == "Borac");
        colorImages.Find("boutons pouvoirs singe").gameObject.SetActive(_hero.Name == "Con Khi");
        colorImages.Find("boutons pouvoirs arbre").gameObject.SetActive(_hero.Name == "Ttalgi Namu");
        colorImages.Find("boutons pouvoirs ingé").gameObject.SetActive(_hero.Name == "Mistri");

        // Tints each active Image under the groups with the hero's colour. Images named special
        // outside the ingé group, attaque under singe and arme under arbre keep their own colour.
        foreach (var btn in colorImages.GetComponentsInChildren<Image>())
        {
            if (btn.name == "special" && btn.transform.parent.name != "boutons pouvoirs ingé")
                continue;
            if (btn.name == "attaque" && btn.transform.parent.name == "boutons pouvoirs singe")
                continue;
            if (btn.name == "arme" && btn.transform.parent.name == "boutons pouvoirs arbre")
                continue;
            btn.color = _hero.Color;
        }

        //affichage du bon prefab
        var front = baseTransform.FindChildRecursively("cristaux");
        var back = baseTransform.FindChildRecursively("arbre 1");
        var blueFront = front.Find("cristal bleu").gameObject;
        var yellowFront = front.Find("cristal jaune").gameObject;
        var redFront = front.Find("cristal rouge").gameObject;
        var greenFront = front.Find("cristal vert").gameObject;
        var purpleFront = front.Find("cristal violet").gameObject;

        var redBack = back.Find("fonds rouge").gameObject;
        var blueBack = back.Find("fonds bleu").gameObject;
        var greenBack = back.Find("fonds vert").gameObject;
        var purpleBack = back.Find("fonds violet").gameObject;
        var yellowBack = back.Find("fonds jaune").gameObject;

        var background = (Transform)null;
        // Each case shows one crystal and its matching backdrop and hides the other four of each.
        // It keeps that backdrop as background for the bars and buttons below.
        switch (_hero.CristalPrefabName)
        {
            case "BlueCristal":
                blueFront.SetActive(true);
                yellowFront.SetActive(false);
                redFront.SetActive(false);
                greenFront.SetActive(false);
                purpleFront.SetActive(false);

                blueBack.SetActive(true);
                yellowBack.SetActive(false);
                redBack.SetActive(false);
                greenBack.SetActive(false);
                purpleBack.SetActive(false);
                background = blueBack.transform;
                break;

            case "YellowCristal":
                blueFront.SetActive(false);
                yellowFront.SetActive(true);
                redFront.SetActive(false);
                greenFront.SetActive(false);
                purpleFront.SetActive(false);

                blueBack.SetActive(false);
                yellowBack.SetActive(true);
                redBack.SetActive(false);
                greenBack.SetActive(false);
                purpleBack.SetActive(false);
                background = yellowBack.transform;
                break;

            case "RedCristal":
                blueFront.SetActive(false);
                yellowFront.SetActive(false);
                redFront.SetActive(true);
                greenFront.SetActive(false);
                purpleFront.SetActive(false);

                blueBack.SetActive(false);
                yellowBack.SetActive(false);
                redBack.SetActive(true);
                greenBack.SetActive(false);
                purpleBack.SetActive(false);
                background = redBack.transform;
                break;

            case "GreenCristal":
                blueFront.SetActive(false);
                yellowFront.SetActive(false);
                redFront.SetActive(false);
                greenFront.SetActive(true);
                purpleFront.SetActive(false);

                blueBack.SetActive(false);
                yellowBack.SetActive(false);
                redBack.SetActive(false);
                greenBack.SetActive(true);
                purpleBack.SetActive(false);
                background = greenBack.transform;
                break;

            case "PurpleCristal":
                blueFront.SetActive(false);
                yellowFront.SetActive(false);
                redFront.SetActive(false);
                greenFront.SetActive(false);
                purpleFront.SetActive(true);

                blueBack.SetActive(false);
                yellowBack.SetActive(false);
                redBack.SetActive(false);
                greenBack.SetActive(false);
                purpleBack.SetActive(true);
                background = purpleBack.transform;
                break;
        }

        // The level bar assumes a 0–100 range, so level 40 fills 0.4. The XP bar then copies the
        // level bar's colour.
        background.Find("barre lvl").GetComponent<Image>().fillAmount = _hero.Level / 100f;
        xpBar.GetComponent<Image>().color = background.Find("barre lvl").GetComponent<Image>().color;

        // Power buttons appear every 25 levels and skill buttons every 20. For example, level 60
        // shows powers 1–2 and skills 1–3.
        background.Find("boutons pouvoirs").Find("pouvoir 4").gameObject.SetActive(_hero.Level >= 100);
        background.Find("boutons pouvoirs").Find("pouvoir 3").gameObject.SetActive(_hero.Level >= 75);
        background.Find("boutons pouvoirs").Find("pouvoir 2").gameObject.SetActive(_hero.Level >= 50);
        background.Find("boutons pouvoirs").Find("pouvoir 1").gameObject.SetActive(_hero.Level >= 25);

        background.Find("boutons comp").Find("comp 5").gameObject.SetActive(_hero.Level >= 100);
        background.Find("boutons comp").Find("comp 4").gameObject.SetActive(_hero.Level >= 80);
        background.Find("boutons comp").Find("comp 3").gameObject.SetActive(_hero.Level >= 60);
        background.Find("boutons comp").Find("comp 2").gameObject.SetActive(_hero.Level >= 40);
        background.Find("boutons comp").Find("comp 1").gameObject.SetActive(_hero.Level >= 20);
        DisplayTalents(background);
    }

    public void DisplayTalents(Transform background)
    {
        // Children named 0, 1 and so on match NewTalents indices, and each is shown only if that
        // talent is taken.
        var talents = background.Find("boutons talents");
        for (var index = 0; index < _hero.NewTalents.Length; index++)
        {
            var newTalent = _hero.NewTalents[index];
            talents.Find($"{index}").gameObject.SetActive(newTalent > 0);
        }

        var buttons = baseTransform.Find("1 planche").Find("planches").Find("planche 1").Find("contenent")
            .Find("boutons talents");
        var usableTalents = _hero.MaxTalents - _hero.NewTalents.Sum();
        // Talents 0, 2 and 4 are roots: each is white if taken or if any point is free.
        for (int i = 0; i < 5; i += 2)
        {
            if (_hero.NewTalents[i] > 0 || usableTalents > 0)
                buttons.Find(_talents[i]).GetComponent<Image>().color = Color.white;
            else
                buttons.Find(_talents[i]).GetComponent<Image>().color = Color.gray;
        }

        // Talents 1, 3 and 5 each depend on the root before them. For example, NewTalents[2]=1
        // plus a free point lights talent 3.
        for (int i = 1; i < 6; i += 2)
        {
            if (_hero.NewTalents[i] > 0 || (_hero.NewTalents[i - 1] > 0 && usableTalents > 0))
                buttons.Find(_talents[i]).GetComponent<Image>().color = Color.white;
            else
                buttons.Find(_talents[i]).GetComponent<Image>().color = Color.gray;
        }

        // Talent 6 is white if taken, or if a point is free and any of 1, 3 or 5 is taken. These
        // shades mirror the canBuy rules in InitializeTalentInfo.
        if (_hero.NewTalents[6] > 0 || (usableTalents > 0 &&
                                        (_hero.NewTalents[1] > 0 || _hero.NewTalents[3] > 0 || _hero.NewTalents[5] > 0)))
            buttons.Find(_talents[6]).GetComponent<Image>().color = Color.white;
        else
            buttons.Find(_talents[6]).GetComponent<Image>().color = Color.gray;

        // A Button component is added if the object lacks one. Old listeners are cleared because
        // this runs on every redraw and would otherwise stack handlers.
        var buttonObj = baseTransform.Find("explication heros").FindChildRecursively("planche 2").FindChildRecursively("Image")
            .GetComponentInChildren<Image>().gameObject;
        var button = buttonObj.GetComponent<Button>();
        if (button == null)
            button = buttonObj.AddComponent<Button>();
        button.onClick.RemoveAllListeners();
        if (_hero.IsActive)
        {
            button.GetComponentInChildren<Text>().text = Translator.Get("[Reset]");
            // The balance is checked when the sheet is drawn, not when the button is clicked.
            // Without enough crystals, the click shows an alert whose okay action goes to menu
            // page 4.
            if (PlayerInfo.PlayerData.CurrentMoney >= _resetCost)
                button.onClick.AddListener(() => WarningTool.Current()
                    .Display(Translator.Get("[TalentResetConf]", _resetCost), ResetTalents, true));
            else
                button.onClick.AddListener(() => WarningTool.Current().Display(Translator.Get("[NotEnoughCrist]",
                    _resetCost), () => FindObjectOfType<VerticalSwipingMenu>().MoveTo(4)));
            button.interactable = _hero.NewTalents.Sum() > 0;
        }
        else
        {
            button.GetComponentInChildren<Text>().text = Translator.Get("[Unlock]");
            button.onClick.AddListener(ShowUnlockAlert);
            button.interactable = true;
        }

        // Ends on the special text (-1), which also resets _selectedTalent, so every redraw drops
        // the previous selection.
        DisplayTalent(-1);
    }

    public void DisplayTalent(int talentId)
    {
        _selectedTalent = talentId;
        var explanation = baseTransform.Find("explication heros");
        if (talentId >= 0)
        {
            SoundEffectsManager.Current().Play("talents selection");
        }
        switch (talentId)
        {
            case -1:
                InitializeTalentInfo(-1, explanation, string.Empty, 0, Translator.Get(_hero.SpecialOne));
                break;
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                InitializeTalentInfo(talentId, explanation, Translator.Get($"[Talent{talentId}Title]"),
                    _hero.NewTalents[talentId], Translator.Get($"[Talent{talentId}]"));
                break;
            case 7:
            case 8:
            case 9:
            case 10:
                // Ids 7–10 are powers 1–4. For example, id 8 is titled Power 2, counts as owned
                // from level 50 (25 × 2) and uses TalentDescriptions[1]. Any other id only updates
                // _selectedTalent.
                InitializeTalentInfo(talentId, explanation, Translator.Get("[Power]") + $" {talentId - 6}",
                    _hero.Level >= 25 * (talentId - 6) ? 1 : 0, _hero.TalentDescriptions[talentId - 7]);
                break;
        }
    }

    private void InitializeTalentInfo(int index, Transform parent, string title, int currentPoints, string description)
    {
        parent.FindChildRecursively("planche 1").GetComponentInChildren<Text>().text = description;

        // The buy button is disabled when the shown item is already owned or every point is spent.
        // Otherwise it follows the same prerequisites as the shading in DisplayTalents.
        if (currentPoints > 0 || _hero.NewTalents.Sum() >= _hero.MaxTalents)
            parent.FindChildRecursively("planche 3").GetComponentInChildren<Button>().interactable = false;
        else
        {
            var canBuy = false;
            // Ids -1 and 7–10 match no case, so canBuy stays false and they cannot be bought here.
            switch (index)
            {
                case 0:
                case 2:
                case 4:
                    canBuy = true;
                    break;
                case 1:
                case 3:
                case 5:
                    canBuy = _hero.NewTalents[index - 1] > 0;
                    break;
                case 6:
                    canBuy = _hero.NewTalents[1] + _hero.NewTalents[3] + _hero.NewTalents[5] > 0;
                    break;
            }

            parent.FindChildRecursively("planche 3").GetComponentInChildren<Button>().interactable =
                canBuy;
        }
    }

    /// <summary>
    /// Takes the selected talent by setting its entry to 1, so _selectedTalent must be 0–6.
    /// InitializeTalentInfo enables the buy button only for those ids.
    /// </summary>
    public void ChooseTalent()
    {
        // DisplayHeroInfo ends by resetting the selection to -1, so the id is saved first and
        // selected again afterwards. The wings check below therefore sees the restored id.
        var oldTalent = _selectedTalent;
        _hero.NewTalents[_selectedTalent] = 1;
        DisplayHeroInfo();
        DisplayTalent(oldTalent);
        SyncManager.Current().SyncHeroes();
        SyncManager.Current().DisplayAchievement("YOUR_ACHIEVEMENT_ID_TALENT", 1);
        if (_selectedTalent == 6)
            SyncManager.Current().DisplayAchievement("YOUR_ACHIEVEMENT_ID_WINGS_TALENT", 1);
        FindObjectOfType<TalentCount>().UpdateText();
    }

    private void ResetTalents()
    {
        // A fresh array of seven zeros clears every talent. The reset cost is then subtracted and
        // the sheet redrawn.
        _hero.NewTalents = new int[7];
        MoneyManager.Current().Add(-_resetCost);
        DisplayHeroInfo();
        FindObjectOfType<TalentCount>().UpdateText();
    }
}
