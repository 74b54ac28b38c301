/*
 * Keeps the single SaveData in memory, loading it from save.json in Unity's persistent data path
 * on first use and writing it back as indented JSON through JsonUtility. A missing file gives a
 * fresh SaveData with a new incremental run.
 */
using System;
using System.IO;
using Incremental;
using UnityEngine;

[Serializable]
public class SaveData
{
    public int HardCurrency;
    public DateTime NextGiftTime = DateTime.MaxValue;
    public DateTime AdBoostEndTime;
    public int AdBoostMultiplier = GameVars.DefaultAdBoostMultiplier;
    public DateTime AdBoostLastVideoTime;
    public int AdBoostDayCount;
    public bool StartTutorialComplete;
    public bool VisitShopForGiftTutorialComplete;
    public bool HoldTutorialComplete;
    public bool TapBuildingTutorialComplete;
    public double PlayTime;
    public bool RateUsDisabled;
    public DateTime NextRateUsTime;
    /// <summary>
    /// A fresh save starts a fresh run through IncrementalState.New.
    /// </summary>
    public IncrementalState IncrementalState = IncrementalState.New();
}

public static class SaveManager
{
    static SaveData current;

    public static SaveData Current
    {
        get
        {
            // The first read of Current loads from disk, so callers never see null.
            if (current == null) Load();
            return current;
        }
    }

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    /// <summary>
    /// Reads the save from disk, or starts a new one when there is none.
    /// </summary>
    public static void Load()
    {
        current = File.Exists(FilePath) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(FilePath)) : new SaveData();
    }

    /// <summary>
    /// Writes the save at once; every save is immediate.
    /// </summary>
    public static void Save(bool immediately)
    {
        // The save time is stamped before serializing so the written file carries it.
        Current.IncrementalState.LastSaveTime = DateTime.Now;
        File.WriteAllText(FilePath, JsonUtility.ToJson(Current, true));
    }
}
