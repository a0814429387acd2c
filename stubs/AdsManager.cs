// Stand-in for the game's ad service, which fronts the ad networks. No ad network can be had here:
// each Show call writes one line on standard output naming the ad that would show, and nothing more.
using System;

public class AdsManager
{
    public static readonly AdsManager Instance = new AdsManager();

    public void HideAllAdsExclBanner() { }
    public void ShowAdmobNative() => Console.WriteLine("ad: AdMob native");
    public void ShowAppLovinInterstitial() => Console.WriteLine("ad: AppLovin interstitial");
    public void ShowUnityAds() => Console.WriteLine("ad: Unity Ads");
    public void ShowHeyzapInterstitial() => Console.WriteLine("ad: Heyzap interstitial");
    public void ShowStartAppSplash() => Console.WriteLine("ad: StartApp splash");
}
