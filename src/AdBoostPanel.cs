/*
 * Lets the player extend a timed boost either by watching a rewarded video or by buying a shop
 * item, and shows the boost time remaining and how many videos are left today. Both paths end in
 * ApplyBoost, which pushes the saved end time forward and saves at once. Update refreshes the
 * texts about twice a second. The daily video allowance is stored in the save data as a count plus
 * the time of the last video, so the full allowance comes back once the local date no longer
 * matches that time.
 */
using Incremental;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdBoostPanel : Panel {

    public Button AdButton;
	public Button InAppButton;
    public Button CloseButton;
    public TextSource TimerText;
    public TextSource MessageText;
	public TextSource InAppText;
	public TextSource InAppCost;
    public TextSource VideosLeftText;

    float lastUpdate;
	public AudioEvent BuyAudio;
	public AudioEvent NotEnoughAudio;

    public override void Start() {
        base.Start();
      
        if (CloseButton) {
            CloseButton.onClick.AddListener(Pop);
        }

        AdButton.onClick.AddListener(ShowAd);
		InAppButton.onClick.AddListener(BuyInApp);

		// Only the button is hidden; its click listener stays attached.
		if (!Purchaser.Instance.UseIAPs)
		{
			InAppButton.gameObject.SetActive(false);
		}

    }

    void ShowAd() {

		// The coroutine is started on the Game instance rather than on this panel. The success
		// callback counts the video before ApplyBoost, so the new count is written by ApplyBoost's
		// save; it then shows the offline reward view.
		Game.Instance.StartCoroutine(SingletonMonoBehaviour<AdManager>.Instance.ShowVideo(() => {

			IncrementVideoDayCount();
            ApplyBoost();

			Gui.Views.OfflineReward.Show();

		},null));
    }

    /// <summary>
    /// Boosts stack: the span is added to the current end time while that is still in the future,
    /// otherwise to now. Example: with a 4 hour span and 30 minutes left, the new end is 4.5 hours
    /// away; with an expired boost it is exactly 4 hours away.
    /// </summary>
    void ApplyBoost() {
        DateTime baseTime = DateTime.Now;
        if (SaveManager.Current.AdBoostEndTime > baseTime) {
            baseTime = SaveManager.Current.AdBoostEndTime;
        }

        SaveManager.Current.AdBoostEndTime = baseTime + GameVars.AdBoostTimeSpan;
        SaveManager.Save(true);

        UpdateTexts();
    }

    protected override void Update() {
        base.Update();

        // don't do this every frame, it would over-stress the UI
        if (Time.realtimeSinceStartup - lastUpdate > 0.5) {
            // lastUpdate starts at 0, so the first refresh happens once more than half a second of
            // unscaled real time has passed since startup.
            lastUpdate = Time.realtimeSinceStartup;
            UpdateTexts();
        }
    }

    void UpdateTexts() {
        // update message
        if (SaveManager.Current.AdBoostEndTime > DateTime.Now) {
            TimerText.gameObject.SetActive(true);
            TimeSpan diff = SaveManager.Current.AdBoostEndTime - DateTime.Now;
            // Drops the sub-second ticks so the timer shows whole seconds, e.g. 1:02:03.7 becomes
            // 1:02:03.
            diff = new TimeSpan(diff.Ticks - diff.Ticks%TimeSpan.TicksPerSecond);
            TimerText.SetTimeSpan("Time", diff);
            TimerText.Apply();
        } else {
            TimerText.gameObject.SetActive(false);
        }

        MessageText.SetInteger("Boost", SaveManager.Current.AdBoostMultiplier);
        MessageText.SetBigNum("Hours", GameVars.AdBoostTimeSpan.TotalHours);
        // The in-app offer shows the combined multiplier, the ad boost multiplier plus the shop
        // item's multiplier.
        InAppText.SetInteger("Boost", SaveManager.Current.AdBoostMultiplier + ShopItems.AdWatchBoost.Multiplier);
		InAppCost.SetInteger ("Cost", ShopItems.AdWatchBoost.Cost);

        int videosLeft = GetVideosLeft();
        // The ad button is enabled only while a rewarded video is available and at least one video
        // is left today.
        AdButton.interactable = SingletonMonoBehaviour<AdManager>.Instance.VRAvailable && videosLeft > 0;

		// The order matters: unavailability wins, a full allowance shows no text, then none left,
		// one left, and otherwise a count in N. Example: a maximum of 5 with 2 used gives 3, the
		// plural text with N set to 3.
		if (!SingletonMonoBehaviour<AdManager>.Instance.VRAvailable) {
            VideosLeftText.SetText(I2.Loc.ScriptLocalization.AdBoostVideoUnavailable);
        } else if (videosLeft == GameVars.MaxAdBoostPerDay) {
            VideosLeftText.SetText(string.Empty);
        } else if (videosLeft == 0) {
            VideosLeftText.SetText(I2.Loc.ScriptLocalization.AdBoostVideosNone);
        } else if (videosLeft == 1) {
            VideosLeftText.SetText(I2.Loc.ScriptLocalization.AdBoostVideosLeftSingular);
        } else {
            VideosLeftText.SetText(I2.Loc.ScriptLocalization.AdBoostVideosLeft);
            VideosLeftText.SetInteger("N", videosLeft);
        }

        VideosLeftText.Apply();
    }

    /// <summary>
    /// The stored count only applies when the last video was today; otherwise the full daily
    /// maximum is returned. A count above the maximum is clamped to 0.
    /// </summary>
    int GetVideosLeft() {
        int videosLeft = GameVars.MaxAdBoostPerDay;
        if (SaveManager.Current.AdBoostLastVideoTime.Date == DateTime.Now.Date) {
            videosLeft -= SaveManager.Current.AdBoostDayCount;
            if (videosLeft < 0) {
                videosLeft = 0;
            }
        }

        return videosLeft;
    }

    /// <summary>
    /// The first video of a new day resets the count to 1 instead of adding to yesterday's total.
    /// </summary>
    void IncrementVideoDayCount() {
        if (SaveManager.Current.AdBoostLastVideoTime.Date == DateTime.Now.Date) {
            SaveManager.Current.AdBoostDayCount += 1;
        } else {
            SaveManager.Current.AdBoostDayCount = 1;
        }

        SaveManager.Current.AdBoostLastVideoTime = DateTime.Now;
    }

	/// <summary>
	/// If the shop item can be bought, it is bought, the boost is applied and the buy sound plays;
	/// otherwise the hard currency prompt is pushed and the other sound plays.
	/// </summary>
	void BuyInApp()
	{
		if (ShopItems.AdWatchBoost.CanBuy())
		{
			ShopItems.AdWatchBoost.Buy(false);
			ApplyBoost();
			if (BuyAudio)
			{
				BuyAudio.Play(AudioManager.GetSource(Gui.Instance.gameObject), 0f);
			}
		}
		else {
			Gui.Views.HardCurrencyPrompt.Push();
			
			if (NotEnoughAudio)
			{
				NotEnoughAudio.Play(AudioManager.GetSource(Gui.Instance.gameObject), 0f);
			}
		}
	}

    public override bool HandlesBackButton {
        get { return true; }
    }

    /// <summary>
    /// Acts only while visible, by clicking the main menu's AdBoost entry, the same route the menu
    /// itself uses.
    /// </summary>
    public override void OnBackButton() {
        if (Visible) {
            Gui.Views.MainMenu.AdBoost.Click();
        }
    }
}
