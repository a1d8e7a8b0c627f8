// Stand-ins for the Android native plugin's services: billing, native dialogs, the share sheet
// and the games service (leaderboards, achievements). No device or store is reached: each prints
// what the service would show, keeps what it was given, and answers as the service would.
// Billing answers unpaid: a purchase fails as the user's cancel would, unless a test's own call
// (PayNextPurchase, visible to the tests alone) has made the next purchase paid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
    public class CEvent
    {
        public object data;
    }
}

public class GoogleProductTemplate
{
    public string SKU;
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public const int RESULT_OK = 0;
    public const int USER_CANCELED = 1;
    public const int ITEM_NOT_OWNED = 8;

    public int response;
    public GooglePurchaseTemplate purchase;

    public bool isSuccess { get { return response == RESULT_OK; } }
}

public class GoogleInventory
{
    public readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
    internal readonly HashSet<string> purchased = new HashSet<string>();

    public bool IsProductPurchased(string SKU) { return purchased.Contains(SKU); }
}

public class AndroidInAppPurchaseManager
{
    public static readonly AndroidInAppPurchaseManager instance = new AndroidInAppPurchaseManager();

    public readonly GoogleInventory inventory = new GoogleInventory();
    private readonly Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();
    private bool payNext;

    /// <summary>Test only: the next purchase is paid, as if the user had bought it.</summary>
    internal void PayNextPurchase() { payNext = true; }

    public void addProduct(string SKU) { inventory.products.Add(new GoogleProductTemplate { SKU = SKU }); }

    public void addEventListener(string eventName, Action<CEvent> handler)
    {
        if (!listeners.ContainsKey(eventName))
        {
            listeners[eventName] = new List<Action<CEvent>>();
        }
        listeners[eventName].Add(handler);
    }

    public void removeEventListener(string eventName, Action<CEvent> handler)
    {
        if (listeners.ContainsKey(eventName))
        {
            listeners[eventName].Remove(handler);
        }
    }

    public void loadStore()
    {
        Console.WriteLine("billing: connected");
        // The answer is dispatched at once, inside this call, with RESULT_OK, so a listener added
        // after loadStore never hears it; the real billing setup connects to the store and answers
        // later.
        Dispatch("on_billing_setup_finished", new BillingResult());
    }

    public void retrieveProducDetails()
    {
        Console.WriteLine("billing: " + inventory.products.Count + " products");
        Dispatch("on_retrieve_produc_finished", new BillingResult());
    }

    public void purchase(string SKU)
    {
        Console.WriteLine("billing dialog: buy " + SKU);
        // No billing dialog is shown: without PayNextPurchase the answer is USER_CANCELED at once,
        // while Google Play waits for the user's choice.
        var result = new BillingResult { response = BillingResult.USER_CANCELED, purchase = new GooglePurchaseTemplate { SKU = SKU } };
        if (payNext)
        {
            payNext = false;
            result.response = BillingResult.RESULT_OK;
            inventory.purchased.Add(SKU);
        }
        Console.WriteLine("billing: " + SKU + (result.isSuccess ? " purchased" : " cancelled"));
        Dispatch("on_product_purchased", result);
    }

    public void consume(string SKU)
    {
        var result = new BillingResult { response = BillingResult.ITEM_NOT_OWNED, purchase = new GooglePurchaseTemplate { SKU = SKU } };
        if (inventory.purchased.Remove(SKU))
        {
            result.response = BillingResult.RESULT_OK;
            Console.WriteLine("billing: " + SKU + " consumed");
        }
        Dispatch("on_product_consumed", result);
    }

    private void Dispatch(string eventName, BillingResult result)
    {
        List<Action<CEvent>> handlers;
        if (listeners.TryGetValue(eventName, out handlers))
        {
            foreach (Action<CEvent> handler in handlers.ToArray())
            {
                handler(new CEvent { data = result });
            }
        }
    }
}

public static class AndroidMessage
{
    public static void Create(string title, string message)
    {
        Console.WriteLine("dialog: " + title + " - " + message);
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string packageNamePattern)
    {
        Console.WriteLine("share sheet (" + packageNamePattern + "): " + caption + " " + message);
    }
}

public class GooglePlayManager
{
    public static readonly GooglePlayManager instance = new GooglePlayManager();

    public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
    public readonly List<string> achievements = new List<string>();

    public void SubmitScore(string leaderboardName, long score)
    {
        // The stub keeps whatever score is submitted last, even a lower one, while a Google Play
        // leaderboard keeps the player's best.
        scores[leaderboardName] = score;
        Console.WriteLine("games service: score " + score + " submitted to " + leaderboardName);
    }

    public void UnlockAchievement(string achievementName)
    {
        if (!achievements.Contains(achievementName))
        {
            achievements.Add(achievementName);
        }
        Console.WriteLine("games service: achievement unlocked " + achievementName);
    }

    public void ShowLeaderBoardsUI()
    {
        Console.WriteLine("leaderboards: " + string.Join(", ", scores.Select(entry => entry.Key + " " + entry.Value)));
    }

    public void ShowAchievementsUI()
    {
        Console.WriteLine("achievements: " + string.Join(", ", achievements));
    }

    public void ResetLeaderBoard(string leaderboardId)
    {
        scores.Clear();
    }

    public void ResetAllAchievements()
    {
        achievements.Clear();
    }
}
