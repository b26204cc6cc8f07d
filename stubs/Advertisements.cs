// Stand-in for the Unity Ads service, which can't be had here: no ad is shown; a video is always
// ready and is reported as watched to its end.
using System;

namespace UnityEngine.Advertisements;

public enum ShowResult { Failed, Skipped, Finished }

public class ShowOptions
{
    public Action<ShowResult> resultCallback;
}

public static class Advertisement
{
    public static bool IsReady() => true;

    public static void Show(string zoneId, ShowOptions options) => options.resultCallback(ShowResult.Finished);
}
