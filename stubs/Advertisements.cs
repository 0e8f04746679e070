// Stand-in for Unity Ads (UnityEngine.Advertisements): a plain replacement so the game's scripts run without Unity.
// No ad network is reachable: no ad is ready, no banner loads, and Show with options answers ShowResult.Failed.
//
// Test hooks (AdsHost, not part of Unity Ads):
// - AdsHost.SetReady(bool): ads (every placement) and banners are available or not; a shown ad answers Finished,
//   or AdsHost.Answer when a test sets it (Skipped, Failed).
// - AdsHost.Shown (List<string>): the placements shown so far ("" for Show()); AdsHost.BannerShowing.
// - AdsHost.Reset(): nothing ready again, nothing shown, Finished the answer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode) { }

        public static bool IsReady(string placementId) { return AdsHost.Ready; }

        public static void Show() { Show("", null); }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (AdsHost.Ready)
            {
                AdsHost.Shown.Add(placementId);
                result = AdsHost.Answer;
            }
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }

        public static class Banner
        {
            public static bool isLoaded { get; private set; }

            public static void Load(string placementId) { isLoaded = AdsHost.Ready; }

            public static void Show(string placementId) { if (isLoaded) AdsHost.BannerShowing = true; }

            public static void Hide() { AdsHost.BannerShowing = false; }
        }
    }

    // Test hooks for ads (see the file header).
    public static class AdsHost
    {
        public static bool Ready { get; private set; }
        public static List<string> Shown = new List<string>();
        public static bool BannerShowing { get; internal set; }
        public static ShowResult Answer = ShowResult.Finished;

        public static void SetReady(bool ready) { Ready = ready; }

        public static void Reset()
        {
            Ready = false;
            Shown = new List<string>();
            BannerShowing = false;
            Answer = ShowResult.Finished;
        }
    }
}
