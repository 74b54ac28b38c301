/*
 * A rating prompt. ShouldShow holds only on iPhone, Android or the editor, once the game is ready,
 * more than two dinos are owned, the scheduled time has passed and the prompt is not disabled.
 * Later reschedules the prompt, and Never disables it. Yes disables it, opens a URL and then shows
 * the offline reward view, either after half a second or on resume if the app was paused in
 * between.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPanel : Panel
{
    private enum ActionType
    {
        Wait,
        Later,
        Never,
        Yes,
    }

    public Button LaterButton;
    public Button NeverButton;
    public Button YesButton;

    private bool thankyou;

    public bool ShouldShow
    {
        get
        {
            return !SaveManager.Current.RateUsDisabled &&
                (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.isEditor) &&
                Game.Instance.Ready && SaveManager.Current.IncrementalState.DinosTotal > 2 &&
                SaveManager.Current.NextRateUsTime < DateTime.Now;
        }
    }

    public override void Start()
    {
        base.Start();

        LaterButton.onClick.AddListener(Later);
        NeverButton.onClick.AddListener(Never);
        YesButton.onClick.AddListener(Yes);
    }

    private void Later()
    {
        Game.Instance.ScheduleRateUs();
        Hide();
    }

    private void Never()
    {
        SaveManager.Current.RateUsDisabled = true;
        Hide();
    }

    private void Yes()
    {
        SaveManager.Current.RateUsDisabled = true;
        // An exception from OpenURL is logged, and the thank-you step still runs.
        try
        {
            Application.OpenURL("market://details?id=com.example.DinoPeople");
        }
        catch (Exception x)
        {
            Debug.LogError(x);
        }

        StartCoroutine(ThankYou());
    }

    private void OnApplicationPause(bool paused)
    {
        // When leaving the game to visit the store, we need to show the panel when visiting the game again
        if (!paused && thankyou)
        {
            thankyou = false;
            Gui.Views.OfflineReward.Show();
        }
    }

    private IEnumerator ThankYou()
    {
        thankyou = true;
        Hide();
        // If the app pauses during this wait, the resume handler may already have cleared the flag
        // and shown the view.
        yield return new WaitForSeconds(0.5f);
        if (thankyou)
        {
            thankyou = false;
            Gui.Views.OfflineReward.Show();
        }
    }

    public override bool HandlesBackButton { get { return true; } }

    /// <summary>
    /// Back counts as Later, so it reschedules the prompt instead of disabling it.
    /// </summary>
    public override void OnBackButton()
    {
        Later();
    }
}
