// Stand-in for the Unity scene "MenuPrincipal": the item shop and bag, the quests and chest, the cristal
// packs and ads, and the quest and item prefabs (not Unity's files).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        // On "Static Canvas": InventoryManager, QuestManagerNew, Purchaser and the quests' "Exclamation" (the "Money" is the home's);
        // the items page holds "Merchant" (one "Item {id}" each) and "Bag" (slots "1".."18"); the chest is on "Dynamic Canvas".
        private static void ShopScreen(Transform staticCanvas, Transform dynamicCanvas, RectTransform[] pages, RectTransform[] teamPages)
        {
            var money = staticCanvas.Find("Money").GetComponent<MoneyManager>();
            var alert = dynamicCanvas.Find("AlertTool").GetComponent<AlertTool>();
            var items = teamPages[3];

            var merchant = Build.Ui("Merchant", items).transform;
            foreach (var item in PlayerInfo.PlayerData.AllItems)
            {
                var descriptor = Build.Ui("Item " + item.Id, merchant, typeof(Image));
                Build.Text("Nom", descriptor.transform);
                Build.Text("prix", descriptor.transform);
                descriptor.AddComponent<ItemDescriptor>().id = item.Id;
            }
            var bag = Build.Ui("Bag", items).transform;
            foreach (var i in Enumerable.Range(1, 18))
            {
                Build.Ui(i.ToString(), bag, typeof(Image));
            }
            var validation = Build.Button("Validation", items, "[Confirm]");
            Build.Ui("Image", validation.transform, typeof(Image));
            staticCanvas.gameObject.AddComponent<InventoryManager>().With(m =>
            {
                m.fullDescriptionText = Build.Text("Description", items);
                m.buyButton = Build.Button("Buy", items, null, m.Buy);
                m.deleteButton = Build.Button("Sell", items, null, m.Sell);
                m.merchantSelector = Build.Inactive(Build.Ui("Selector", merchant, typeof(Image))).transform;
                m.bagSelector = Build.Inactive(Build.Ui("Selector", bag, typeof(Image))).transform;
                m.warningTool = dynamicCanvas.Find("WarningTool").GetComponent<WarningTool>();
                m.alertTool = alert;
                m.moneyManager = money;
                m.swipingMenu = teamPages[0].parent.GetComponent<HorizontalSwipingMenu>();
                m.validationButton = validation.transform;
                validation.onClick.AddListener(m.ValidateTransaction);
                m.iconBlocker = Build.Ui("Blocker", items, typeof(Image));
                m.bagManager = bag.gameObject.AddComponent<BagManager>().With(b =>
                {
                    b.equipped = Build.Ui("Equipped", items).transform;
                    b.validateButton = Build.Button("Equip", items, null, m.EquipSelected);
                    b.unequipButton = Build.Button("Unequip", items, null, b.Unequip);
                    b.description = Build.Text("Item Description", items);
                });
            });

            var quests = pages[3];
            staticCanvas.gameObject.AddComponent<QuestManagerNew>().With(q =>
            {
                q.shortQuestLayouts = new[] { Build.Ui("Short 1", quests).transform, Build.Ui("Short 2", quests).transform };
                q.longQuestLayouts = new[] { Build.Ui("Long 1", quests).transform, Build.Ui("Long 2", quests).transform };
                q.exclamationPoint = Build.Ui("Exclamation", staticCanvas).AddComponent<Image>();
                q.alert = alert;
                q.money = money;
            });

            var chest = Build.Ui("Chest", dynamicCanvas, typeof(ChestManager)).transform;
            var content = Build.Inactive(Build.Button("content", chest).gameObject).transform;
            content.gameObject.AddComponent<Animator>();
            Build.Text("ouvre moi", content, "[openme!]");
            Build.Ui("objets", content);

            foreach (var i in Enumerable.Range(1, 3))
            {
                var row = Build.Ui("Pack " + i, pages[4]).AddComponent<PurchaseItem>();
                row.title = Build.Text("Title", row.transform);
                row.desc = Build.Text("Description", row.transform);
                row.cost = Build.Text("Cost", row.transform);
                row.button = Build.Button("Buy", row.transform, "[Buy]");
            }
            var error = Build.Ui("Error", pages[4], typeof(ShopSyncErrorMessage));
            Build.Text("Text", error.transform).enabled = false;
            staticCanvas.gameObject.AddComponent<Purchaser>();
        }

        private static void RegisterShopPrefabs()
        {
            EngineHost.RegisterPrefab("Prefabs/Quests/ShortQuest", () => Quest("ShortQuest", true));
            EngineHost.RegisterPrefab("Prefabs/Quests/LongQuest", () => Quest("LongQuest", false));
            EngineHost.RegisterPrefab("Prefabs/Items/ItemAmount", () => Build.Text("ItemAmount", null).gameObject);
        }

        private static GameObject Quest(string name, bool withReward)
        {
            var quest = Build.Button(name, null).gameObject;
            quest.AddComponent<QuestElement>().With(q =>
            {
                q.stepBackground = Build.Ui("Steps", quest.transform).AddComponent<Image>();
                q.stepNumber = Build.Text("Step Number", quest.transform);
                q.description = Build.Text("Description", quest.transform);
                q.reward = withReward ? Build.Text("Reward", quest.transform) : null;
            });
            return quest;
        }
    }
}
