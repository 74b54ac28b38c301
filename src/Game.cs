/*
 * Owns the session. Awake publishes the instance and loads the save; Start applies the time away
 * to the incremental state, calls GiftManager.Setup, sets up the world and the building HUDs, and
 * offers offline earnings when there are any. Each frame advances the rules, counts play time and
 * saves every SaveInterval seconds, and pausing and quitting save as well. The last seen bartering
 * and single-currency flags are kept so that unlocks and prestige push a tutorial only when its
 * rule turns on.
 */
using System;
using System.Collections.Generic;
using Incremental;
using UnityEngine;

/// <summary>
/// Loads the save, sets up the world and the HUDs, then runs the rules every frame.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game Instance;

    public World World;
    public WorldCamera WorldCamera;
    public GameObject[] DinoPrefabs;
    public Sprite[] CurrencySprites;
    public float SaveInterval = 10f;

    /// <summary>Time away after which the offline earnings are offered.</summary>
    public static readonly TimeSpan MinOfflineTime = TimeSpan.FromMinutes(1);

    [NonSerialized] public bool Ready;

    float lastSave;
    bool bartering;
    bool singleCurrency;

    public IncrementalState Incremental
    {
        get { return SaveManager.Current.IncrementalState; }
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    void Awake()
    {
        // Incremental reads SaveManager.Current, so the save must be loaded here, before Start
        // uses it.
        Instance = this;
        SaveManager.Load();
    }

    void Start()
    {
        // The time away is measured against the saved time on the local clock. A clock set back
        // gives a negative span, which fails the one-minute check below.
        TimeSpan away = DateTime.Now - Incremental.LastSaveTime;
        OfflineProgress progress = Incremental.Progress(away);

        // Ready is set before the setup calls; TopBarPanel.Update waits on it before reading the
        // world.
        Ready = true;
        GiftManager.Setup();
        World.Setup();
        Incremental.OnUnlock += OnUnlock;
        // The current rules are recorded here so that OnUnlock can tell which of them have turned
        // on since.
        bartering = Incremental.UseBartering;
        singleCurrency = Incremental.UseSingleCurrency;
        Gui.Views.BuildingStats.Generate();

        // The offer is shown only after at least a minute away and only when some currency in the
        // progress diff went up; an all-zero diff shows nothing.
        if (away >= MinOfflineTime && HasGains(progress))
        {
            Gui.Views.OfflineOffer.Show(progress);
        }
    }

    static bool HasGains(OfflineProgress progress)
    {
        foreach (IncrementalAmount amount in progress.Diff)
        {
            if (amount.Amount > 0) return true;
        }
        return false;
    }

    void Update()
    {
        Incremental.Tick(Time.deltaTime);
        SaveManager.Current.PlayTime += Time.deltaTime;
        // lastSave starts at 0, so with SaveInterval 10 the first save comes on the first frame
        // past 10 seconds, and later saves come about every 10 seconds after that.
        if (Time.time - lastSave > SaveInterval)
        {
            lastSave = Time.time;
            SaveManager.Save(false);
        }
    }

    void OnApplicationPause(bool paused)
    {
        // Only the move into the paused state saves; resuming does nothing here.
        if (paused)
        {
            SaveManager.Save(true);
        }
    }

    void OnApplicationQuit()
    {
        SaveManager.Save(true);
    }

    /// <summary>
    /// After a building or an age unlocks: the housing and clothes of the new age, and each tutorial
    /// once when its rule starts.
    /// </summary>
    void OnUnlock(IncrementalUpgrade upgrade)
    {
        World.Housing.ShowCurrentHousing();
        Gui.Views.DinoList.UpdateClothes();
        foreach (DinoBehaviour dino in World.Dinos)
        {
            dino.UpdateClothes();
        }
        // Each tutorial is pushed only when its rule goes from off to on. The flags are then
        // updated so that later unlocks don't push the tutorial again.
        if (Incremental.UseBartering && !bartering)
        {
            Gui.Views.BarteringTutorial.Push();
        }
        if (Incremental.UseSingleCurrency && !singleCurrency)
        {
            Gui.Views.MoneyTutorial.Push();
        }
        bartering = Incremental.UseBartering;
        singleCurrency = Incremental.UseSingleCurrency;
    }

    public void BuyDino()
    {
        // All dinos share one upgrade, so the first dino's upgrade stands for buying the next
        // dino.
        if (!Incremental.CanBuy(Dinos.List[0].IncrementalUpgrade)) return;

        Incremental.Buy(Dinos.List[0].IncrementalUpgrade);
        // The newest dino state is taken to be the last entry of DinoStates.
        DinoBehaviour dino = World.AddDino(Incremental.DinoStates[Incremental.DinoStates.Count - 1]);
        SaveManager.Current.StartTutorialComplete = true;
        SaveManager.Save(true);
        Gui.Views.DinoUnlock.Push(dino);
    }

    public void DoPrestige()
    {
        // After prestige the world and the HUDs are rebuilt from the new state, and the flags
        // follow it so that OnUnlock compares against the post-prestige rules.
        Incremental.Prestige();
        World.Setup();
        World.Housing.ShowCurrentHousing();
        Gui.Views.BuildingStats.Generate();
        bartering = Incremental.UseBartering;
        singleCurrency = Incremental.UseSingleCurrency;
        SaveManager.Save(true);
    }

    public void ScheduleRateUs()
    {
        SaveManager.Current.NextRateUsTime = DateTime.Now + GameVars.TimeBetweenRateUs;
    }

    /// <summary>
    /// A linear search by object name, which returns null when no prefab matches.
    /// </summary>
    public GameObject FindDinoPrefab(string name)
    {
        foreach (GameObject prefab in DinoPrefabs)
        {
            if (prefab.name == name) return prefab;
        }
        return null;
    }

    public Sprite GetCurrencySprite(IncrementalCurrency currency)
    {
        // The enum value is the index into CurrencySprites; Scene.Build fills 12 entries in that
        // order.
        return CurrencySprites[(int)currency];
    }
}
