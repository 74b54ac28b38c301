using System;
using System.Collections;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public bool VRAvailable
    {
        get { return AdNetwork.RewardedVideoReady; }
    }

    /// <summary>
    /// Plays a rewarded video; onSuccess once it has paid, else onFailure (may be null).
    /// </summary>
    public IEnumerator ShowVideo(Action onSuccess, Action onFailure)
    {
        if (VRAvailable)
        {
            AdVideo video = AdNetwork.ShowRewardedVideo();
            while (video.IsPlaying)
            {
                yield return null;
            }
            if (video.Rewarded)
            {
                onSuccess();
                yield break;
            }
        }
        if (onFailure != null) onFailure();
    }
}
