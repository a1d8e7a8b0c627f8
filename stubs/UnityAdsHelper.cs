// Stand-in for the ad helper (UnityAdsHelper): no ad network. It prints the zone and reports
// the ad as shown.
using System;

public static class UnityAdsHelper
{
    public static bool ShowAd(string zone, bool pauseGameDuringAd)
    {
        Console.WriteLine("ad shown: " + zone);
        return true;
    }
}
