// Stand-in for the Unity scene "TestSelectionEquipe" (the team selection, also the guest's), built in code
// (not Unity's file). "Static Canvas/Selection" holds SelectionPerso: the hero buttons (each shows that
// hero's sheet), the four slots' pictures, the dragon's colour and power buttons; "Static Canvas/Bag" the bag.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static readonly Dictionary<string, string> HeroWords = new Dictionary<string, string>
        {
            { "Borac", "war" }, { "Kahina", "pretresse" }, { "Mistri", "ingé" }, { "Con Khi", "singe" }, { "Ttalgi Namu", "arbre" },
        };
        private static readonly Dictionary<string, string> ColourWords = new Dictionary<string, string>
        {
            { "YellowCristal", "jaune" }, { "RedCristal", "rouge" }, { "BlueCristal", "bleu" }, { "PurpleCristal", "violet" }, { "GreenCristal", "vert" },
        };
        private static readonly string[] PowerWords = { "bombe", "montre", "+1", "revers", "eclair" };

        private static void TestSelectionEquipe()
        {
            Build.Common();
            var canvas = GameObject.Find("Static Canvas").transform;
            var selection = Build.Ui("Selection", canvas, typeof(SelectionPerso)).GetComponent<SelectionPerso>();
            var sheet = selection.transform;
            selection.Niveau = Build.Text("Niveau", sheet);
            selection.PV = Build.Text("PV", sheet);
            selection.PM = Build.Text("PM", sheet);
            selection.PO = Build.Text("PO", sheet);
            selection.Description = Build.Text("Description", sheet);
            selection.pseudo = Build.Text("pseudo", sheet);
            selection.BarresXp = new[] { Build.Ui("XP", sheet, typeof(Image)).GetComponent<Image>() };

            selection.boutonsHero = Build.Ui("Heroes", sheet).transform;
            foreach (var hero in PlayerInfo.PlayerData.AllHeroes)
            {
                var id = hero.Id;
                Build.Button($"Button {HeroWords[hero.Name]} {ColourWords[hero.CristalPrefabName]}", selection.boutonsHero, null, () => selection.ChoisirPerso(id));
            }
            selection.imagesSources = Build.Ui("Slots", sheet).transform;
            foreach (var slot in Enumerable.Range(1, 4))
            {
                var pictures = Build.Ui("c " + slot, selection.imagesSources).transform;
                foreach (var colour in ColourWords.Values)
                {
                    var colourPictures = Build.Inactive(Build.Ui($"{colour}c {slot}", pictures)).transform;
                    foreach (var word in HeroWords.Values)
                    {
                        Build.Ui(word == "pretresse" ? "pre" : word, colourPictures, typeof(Image));
                    }
                }
            }
            selection.dragonSelectionne = Build.Ui("Dragon", sheet).transform;
            selection.menuDragon = Build.Ui("Dragon Menu", sheet).transform;
            foreach (var word in ColourWords.Values.Select(c => "mask dragon " + c).Concat(PowerWords))
            {
                Build.Inactive(Build.Ui(word, selection.dragonSelectionne, typeof(Image)));
                Build.Ui(word + " (1)", selection.menuDragon, typeof(Image));
            }
            selection.boutonsPouvoir = Build.Ui("Powers", sheet).transform;
            selection.boutonsCouleur = Build.Ui("Colours", sheet).transform;
            foreach (var id in Enumerable.Range(1, 5))
            {
                Build.Button("Button " + id, selection.boutonsPouvoir, null, () => selection.SelectionnerPouvoir(id));
                Build.Button("Button " + id, selection.boutonsCouleur, null, () => selection.SelectionnerCouleur(id));
            }
            Build.Button("Next", sheet, "[Next]", selection.GoNext);
            Build.Ui("Help", canvas, typeof(HeroSelectionHelper));

            var bag = Build.Ui("Bag", canvas, typeof(BagManager)).GetComponent<BagManager>();
            foreach (var i in Enumerable.Range(1, 18))
            {
                Build.Ui(i.ToString(), bag.transform);
            }
            bag.equipped = Build.Ui("Equipped", canvas).transform;
            bag.description = Build.Text("Item Description", canvas);
            bag.validateButton = Build.Button("Equip", canvas, null, bag.EquipSelected);
            bag.unequipButton = Build.Button("Unequip", canvas, null, bag.Unequip);
            bag.blockItems = Build.Inactive(Build.Ui("Block Items", canvas, typeof(Image)));
        }
    }
}
