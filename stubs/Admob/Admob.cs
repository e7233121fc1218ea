// Stand-in for the admob ad plugin (namespace admob): an ad service that never shows anything.
// It records the calls made to it (Calls); OnInterstitialEvent is where the service's
// callbacks come in, so a test can raise them, e.g. an interstitial that finished loading.
using System.Collections.Generic;

namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);

    public enum AdmobGender
    {
        MALE
    }

    public enum AdPosition
    {
        BOTTOM_RIGHT
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public int width;
        public int height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class AdmobEvent
    {
        public const string onAdLoaded = "onAdLoaded";
    }

    public class Admob
    {
        private static Admob m_Instance;

        private List<string> m_Calls = new List<string>();

        public event AdmobEventHandler bannerEventHandler;
        public event AdmobEventHandler interstitialEventHandler;
        public event AdmobEventHandler rewardedVideoEventHandler;
        public event AdmobEventHandler nativeBannerEventHandler;

        public static Admob Instance()
        {
            return m_Instance ?? (m_Instance = new Admob());
        }

        /// <summary>
        /// Every call made, in order, as "method arg1 arg2 ...".
        /// </summary>
        public IReadOnlyList<string> Calls
        {
            get { return m_Calls; }
        }

        public void initAdmob(string bannerId, string interstitialId)
        {
            Record("initAdmob", bannerId, interstitialId);
        }

        public void setGender(AdmobGender gender)
        {
            Record("setGender", gender);
        }

        public void setKeywords(string[] keywords)
        {
            Record("setKeywords", string.Join(",", keywords));
        }

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string instanceName)
        {
            Record("showBannerRelative", size.width + "x" + size.height, position, marginY, instanceName);
        }

        public void removeBanner(string instanceName)
        {
            Record("removeBanner", instanceName);
        }

        public void showInterstitial()
        {
            Record("showInterstitial");
        }

        public void OnInterstitialEvent(string eventName, string msg)
        {
            interstitialEventHandler?.Invoke(eventName, msg);
        }

        private void Record(string method, params object[] args)
        {
            lock (m_Calls)
            {
                m_Calls.Add(args.Length == 0 ? method : method + " " + string.Join(" ", args));
            }
        }
    }
}
