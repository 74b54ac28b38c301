// Stand-in for the ad network: a rewarded video that is always loaded, plays for a second of game time and pays.
using UnityEngine;

public static class AdNetwork
{
    public static bool RewardedVideoReady = true;

    public static AdVideo ShowRewardedVideo()
    {
        return new AdVideo();
    }
}

public class AdVideo
{
    public static float Length = 1f;

    float endTime = Time.time + Length;

    public bool IsPlaying
    {
        get { return Time.time < endTime; }
    }

    // Watched to the end, it pays.
    public bool Rewarded
    {
        get { return !IsPlaying; }
    }
}
