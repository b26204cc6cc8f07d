// Stand-in for the AdMob plugin, which can't be had here: it shows no ad and writes one line to the
// console where an interstitial would appear.
public class AdmobAd
{
    private static AdmobAd instance = new AdmobAd();

    public static AdmobAd Instance() => instance;

    public void ShowInterstitialAd() => System.Console.WriteLine("(interstitial ad)");
}
