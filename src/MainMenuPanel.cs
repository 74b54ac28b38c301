/*
 * Once the game is ready, connects the settings, shop and ad-boost buttons to their panels. Every
 * half second of real time it refreshes the ad-boost countdown, its glow and timeline, and the
 * gift marker. The three buttons and the top bar's dino button share one OtherButtons array, so
 * opening any of the three closes the others. The shop button is hidden when IAPs are not in use.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class MainMenuPanel : Panel
{
    public MainMenuButton Settings;
    public MainMenuButton Shop;
    public MainMenuButton AdBoost;
    public GameObject NewMarker;
    public TextSource AdBoostTimer;
    public PlayableDirector AdBoostTimeline;
    public GameObject AdBoostGlow;

    public GameObject VisitShopForGiftTutorial;

    private float lastUpdate;

    public override void Start()
    {
        base.Start();

        Game.Instance.StartCoroutine(Setup());
        VisitShopForGiftTutorial.SetActive(false);
    }

    private IEnumerator Setup()
    {
        while (!Game.Instance.Ready)
        {
            yield return null;
        }
        MainMenuButton[] otherButtons = new MainMenuButton[] { Settings, Shop, AdBoost, Gui.Views.TopBar.DinoButton };
        Settings.OtherButtons = Shop.OtherButtons = AdBoost.OtherButtons = otherButtons;
        Settings.Panel = Gui.Views.Settings;
        Shop.Panel = Gui.Views.Shop;
        AdBoost.Panel = Gui.Views.AdBoost;
        if (AdBoostGlow)
        {
            AdBoostGlow.SetActive(false);
        }

        if (!Purchaser.Instance.UseIAPs)
        {
            Shop.gameObject.SetActive(false);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Real time keeps this throttle running even when the game's time scale is changed.
        // Because lastUpdate starts at 0, the first refresh comes after half a second since
        // startup.
        if (Time.realtimeSinceStartup - lastUpdate > 0.5) {
            lastUpdate = Time.realtimeSinceStartup;

            // A past end time is clamped to zero, and then ticks are cut to whole seconds. For
            // example, 1 min 5.7 s is shown as 1 min 5 s.
            TimeSpan timeSpan = SaveManager.Current.AdBoostEndTime - DateTime.Now;
            if (timeSpan < TimeSpan.Zero)
            {
                timeSpan = TimeSpan.Zero;
            }
            timeSpan = new TimeSpan(timeSpan.Ticks - timeSpan.Ticks % TimeSpan.TicksPerSecond); // Round down to seconds
            AdBoostTimer.SetTimeSpan("Time", timeSpan);
            AdBoostTimer.Apply();

            // The ad counts as ready only when no boost is running, a video is available and the
            // start tutorial is complete.
            bool adReady = timeSpan == TimeSpan.Zero && SingletonMonoBehaviour<AdManager>.Instance.VRAvailable && SaveManager.Current.StartTutorialComplete;
            // Play starts only from a timeline that is not playing. Stop runs only when the
            // timeline is playing or has been left mid-way with time not 0. This way neither call
            // repeats on every refresh.
            if (adReady && AdBoostTimeline.state != PlayState.Playing)
            {
                if (AdBoostGlow)
                {
                    AdBoostGlow.SetActive(true);
                }
                AdBoostTimeline.Play();
            }
            else if (!adReady && (AdBoostTimeline.state == PlayState.Playing || AdBoostTimeline.time != 0))
            {
                AdBoostTimeline.Stop();
                if (AdBoostGlow)
                {
                    AdBoostGlow.SetActive(false);
                }
            }

            if (GiftManager.HasGiftAvailable)
            {
                NewMarker.SetActive(true);

                // While a gift is available, the shop hint stays up until its tutorial is marked
                // complete.
                VisitShopForGiftTutorial.SetActive(!SaveManager.Current.VisitShopForGiftTutorialComplete);
            }
            else
            {
                NewMarker.SetActive(false);
                VisitShopForGiftTutorial.SetActive(false);
            }
        }
    }
}
