/*
 * Holds one placed building's saved state together with the static data it is built from. Building
 * derives its period, its level-up readiness and its output from its type's base values and its
 * iteration counts, and finds the type by name in BuildingTypes on first use. Age, BuildingType
 * and Dino records are read by ResourceList, which loads each list once from a JSON resource named
 * after the list class and caches it, so later List or ByName calls reuse those objects.
 */
using System;
using Incremental;
using I2.Loc;
using UnityEngine;

[Serializable]
public class Building
{
    public string TypeName;
    public int ImprovementLevel;
    public int LevelIterations;
    public double SecondsSinceLastGeneration;

    /// <summary>
    /// Looked up by TypeName on first use and kept. If no type has that name it stays null and is
    /// looked up again on the next read.
    /// </summary>
    BuildingType buildingType;

    public BuildingType BuildingType
    {
        get
        {
            if (buildingType == null) buildingType = BuildingTypes.ByName(TypeName);
            return buildingType;
        }
    }

    public double GenerationPeriod
    {
        // Each level iteration multiplies the period once more: with BasePeriod 10, a multiplier
        // of 0.8 and two iterations, the period is 10 × 0.64 = 6.4.
        get { return BuildingType.BasePeriod * Math.Pow(GameVars.LevelUpIterationTimeMultiplier, LevelIterations); }
    }

    public bool CanLevelUp
    {
        // Each iteration needs another LevelUpIteration improvement levels; with LevelUpIteration
        // 25, the first needs level 25 and the second needs 50.
        get { return ImprovementLevel >= (LevelIterations + 1) * GameVars.LevelUpIteration; }
    }

    public float LevelIterationProgress
    {
        // Measures progress from the last threshold toward the next. Level 30 after one iteration
        // of 25 gives (30 − 25) / 25 = 0.2, and the result is clamped to the range 0 to 1.
        get { return Math.Clamp((ImprovementLevel - LevelIterations * GameVars.LevelUpIteration) / (float)GameVars.LevelUpIteration, 0f, 1f); }
    }

    public void LevelUp()
    {
        // Adds at most one iteration per call, and none when the threshold isn't met.
        if (CanLevelUp) LevelIterations++;
    }

    public IncrementalCurrency GenerationCurrency(IncrementalState incremental)
    {
        // While the single-currency rule is on, every building pays in Money whatever its type
        // says.
        return incremental.UseSingleCurrency ? IncrementalCurrency.Money : BuildingType.GenerationCurrency;
    }

    /// <summary>
    /// Output grows with the level and is multiplied by the dinos, the prestige points and the ad boost.
    /// </summary>
    public BigNum GenerationPerPeriod(IncrementalState incremental)
    {
        // Every multiplier of every dino adds to a base of 1, so two multipliers of 0.5 give 2.
        var dinos = 1d;
        foreach (var dinoState in incremental.DinoStates)
        {
            foreach (var multiplier in dinoState.Multipliers) dinos += multiplier.Value;
        }
        var prestige = 1 + incremental.MultiplierForPrestigePoints(incremental.PrestigePoints).Value;
        var save = SaveManager.Current;
        // The ad boost counts only while its end time is still ahead of the local clock.
        var boost = save.AdBoostEndTime > DateTime.Now ? save.AdBoostMultiplier : 1;
        // Level 0 produces nothing. BaseOutput 2 at level 3, with dinos 2 and prestige and boost
        // both 1, gives 12.
        return BuildingType.BaseOutput * ImprovementLevel * dinos * prestige * boost;
    }
}

[Serializable]
public class DinoState
{
    public string Name;
    public IncrementalMultiplierFrozen[] Multipliers;
}

public class NamedResource
{
    public string Name;
}

[Serializable]
public class Age : NamedResource
{
    public bool UseBartering;
    public bool UseSingleCurrency;
}

[Serializable]
public class BuildingType : NamedResource
{
    public string Age;
    public string DisplayNameKey;
    public string DescriptionKey;
    public IncrementalCurrency GenerationCurrency;
    public IncrementalCurrency CostCurrency;
    public double BaseCost;
    public double CostGrowth;
    public double BaseOutput;
    public double BasePeriod;

    IncrementalUpgrade upgrade;

    public string DisplayName { get { return LocalizationManager.GetTranslation(DisplayNameKey); } }

    public IncrementalUpgrade IncrementalUpgrade
    {
        get
        {
            // Made once per type and reused, keyed by the type's name.
            if (upgrade == null) upgrade = new IncrementalUpgrade { Type = IncrementalUpgradeType.Building, Name = Name };
            return upgrade;
        }
    }

    public IncrementalAmount ImproveCostAtLevel(int level)
    {
        // Cost grows geometrically and is rounded: BaseCost 10, CostGrowth 1.15 and level 2 give
        // 13.225, which rounds to 13.
        return new IncrementalAmount(CostCurrency, Math.Round(BaseCost * Math.Pow(CostGrowth, level)));
    }
}

[Serializable]
public class Dino : NamedResource
{
    static readonly IncrementalUpgrade upgrade = new IncrementalUpgrade { Type = IncrementalUpgradeType.Dino, Name = "Dino" };

    public string DisplayNameKey;
    public double Bonus;

    public string DisplayName { get { return LocalizationManager.GetTranslation(DisplayNameKey); } }

    // Every dino shares one upgrade: buying it adds the next dino.
    public IncrementalUpgrade IncrementalUpgrade { get { return upgrade; } }
}

/// <summary>
/// Data loaded once from Resources/&lt;TList&gt;.json, a JSON object {"Items": [...]}.
/// </summary>
public class ResourceList<T, TList> where T : NamedResource where TList : ResourceList<T, TList>
{
    public T[] Items;

    static T[] list;

    public static T[] List
    {
        get
        {
            // Loaded on the first read only. The resource is named after the list class, such as
            // Dinos, and each closed ResourceList type keeps its own cache.
            if (list == null) list = JsonUtility.FromJson<TList>(Resources.Load<TextAsset>(typeof(TList).Name).text).Items;
            return list;
        }
    }

    public static T ByName(string name)
    {
        foreach (var item in List)
        {
            // The first item with a matching name wins; the method returns null when none matches.
            if (item.Name == name) return item;
        }
        return null;
    }
}

public class Ages : ResourceList<Age, Ages> { }
public class BuildingTypes : ResourceList<BuildingType, BuildingTypes> { }
public class Dinos : ResourceList<Dino, Dinos> { }
