// Stand-in for Unity's IAP, Ads and Social services: they print what they were asked through
// EngineHost.Output and answer at once; purchases are declined unless a test sets
// UnityPurchasing.AnswerPaidForTests (not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        internal static bool signedIn;
        public static ILocalUser localUser { get; } = new LocalUser();

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated => signedIn;
            public void Authenticate(Action<bool> callback)
            {
                Engine.Print("[social] sign-in");
                signedIn = true;
                // Sign-in always succeeds here, whereas a real platform can decline it.
                callback?.Invoke(true);
            }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.Print($"[social] achievement {achievementID} {progress}");
            callback?.Invoke(true);
        }
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Print($"[social] score {board} {score}");
            callback?.Invoke(true);
        }
        public static void ShowAchievementsUI() => Engine.Print("[social] show achievements");
        public static void ShowLeaderboardUI() => Engine.Print("[social] show leaderboards");
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }
        public static void Initialize(string gameId)
        {
            Engine.Print("[ads] initialize " + gameId);
            isInitialized = true;
        }
        public static void Show(ShowOptions showOptions)
        {
            Engine.Print("[ads] show");
            // Every ad reports Finished here, so a Skipped or Failed branch never runs, unlike
            // Unity Ads.
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId => id;
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here, while a real store can mark a product unavailable.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        /// <summary>
        /// The purchasing modules are ignored here; Unity uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static bool AnswerPaidForTests;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.ids.Select(id => new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { localizedTitle = id, localizedDescription = "", localizedPriceString = "0,99 €" },
            }).ToArray();
            listener.OnInitialized(new Store(listener, new ProductCollection { all = products }), new Extensions());
        }

        sealed class Extensions : IExtensionProvider { }

        sealed class Store : IStoreController
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(string productId)
                => InitiatePurchase(products.WithID(productId) ?? new Product { definition = new ProductDefinition { id = productId }, metadata = new ProductMetadata() });
            public void InitiatePurchase(Product product)
            {
                if (AnswerPaidForTests)
                {
                    Engine.Print($"[purchase] {product.definition.id} paid (test)");
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    Engine.Print($"[purchase] {product.definition.id} declined");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}

namespace UnityEngine.Networking
{
    // The game imports this namespace and uses nothing in it.
    internal static class Unused { }
}

namespace Unity
{
    // The game imports this namespace and uses nothing in it.
    internal static class Unused { }
}
