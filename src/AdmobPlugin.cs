/*
 * On iPhone only, fetches a remote config URL at start and, if the request ends without error,
 * initialises the ad SDK, subscribes four event handlers, sets targeting and shows a bottom-right
 * banner tagged "defaultBanner". Any interstitial that reports loaded is shown at once. On destroy
 * the banner is removed by that same tag, and the handlers are unsubscribed only if initialisation
 * ran.
 */
using UnityEngine;
using System.Collections;
public class AdmobPlugin : MonoBehaviour
{
    /// <summary>
    /// Set only by initAdmob, so it stays null when the platform is not iPhone or the config
    /// request failed; OnDestroy tests it before unsubscribing.
    /// </summary>
    admob.Admob ad;

    public AdmobPlugin()
    {

    }

    //Use this for initialization
    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            StartCoroutine(LoadAD());
        }
    }

    void OnDestroy()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //hide banner
            admob.Admob.Instance().removeBanner("defaultBanner");
        }

        if (ad != null)
        {
            ad.bannerEventHandler -= onBannerEvent;
            ad.interstitialEventHandler -= onInterstitialEvent;
            ad.rewardedVideoEventHandler -= onRewardedVideoEvent;
            ad.nativeBannerEventHandler -= onNativeBannerEvent;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator LoadAD()
    {
        WWW www = new WWW("http://www.config-host.example/ad_del_20180929.php");
        yield return www;
        // Only a transport error counts as failure, and the response body is never read, so any
        // reply enables ads.
        if (string.IsNullOrEmpty(www.error))
        {
            initAdmob();
        }
        www.Dispose();
    }

    void initAdmob()
    {
        ad = admob.Admob.Instance();
        ad.bannerEventHandler += onBannerEvent;
        ad.interstitialEventHandler += onInterstitialEvent;
        ad.rewardedVideoEventHandler += onRewardedVideoEvent;
        ad.nativeBannerEventHandler += onNativeBannerEvent;
        ad.initAdmob("YOUR_BANNER_AD_UNIT_ID", "YOUR_INTERSTITIAL_AD_UNIT_ID");
        ad.setGender(admob.AdmobGender.MALE);
        string[] kw = { "child", "games" };
        ad.setKeywords(kw);

        //show banner
        admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_RIGHT, -38, "defaultBanner");
    }

    void onInterstitialEvent(string eventName, string msg)
    {
        if (eventName == admob.AdmobEvent.onAdLoaded)
        {
            admob.Admob.Instance().showInterstitial();
        }
    }

    void onBannerEvent(string eventName, string msg)
    {

    }

    void onRewardedVideoEvent(string eventName, string msg)
    {

    }

    void onNativeBannerEvent(string eventName, string msg)
    {

    }
}
