/*
 * Tracks one incremental run: how much of each currency is held, which buildings stand at what
 * level, which dinos were bought, and the prestige points carried between runs. Tick and Progress
 * turn building output into currency, while Buy and Exchange spend it. All gains go through Add,
 * which also raises Produced. Produced sets how many prestige points Prestige banks before the run
 * is reset. Each change raises OnChange, and Buy also raises OnUnlock for a new building or dino.
 */
using System;
using System.Collections.Generic;

public enum IncrementalCurrency
{
    Food, Wood, Stone, Clay, Pottery, Tools, Bronze, Money, Iron, Silver, Gold, Gems
}

[Serializable]
public struct IncrementalAmount
{
    public IncrementalCurrency Currency;
    public BigNum Amount;

    public IncrementalAmount(IncrementalCurrency currency, BigNum amount)
    {
        Currency = currency;
        Amount = amount;
    }
}

public struct OfflineProgress
{
    public TimeSpan TimeSpan;
    public List<IncrementalAmount> Diff;
}

public enum IncrementalUpgradeType
{
    Building, Dino
}

public class IncrementalUpgrade
{
    public IncrementalUpgradeType Type;
    public string Name;
}

/// <summary>
/// A bonus fixed when it was earned. Value is the added fraction: 0.1 is +10 %.
/// </summary>
[Serializable]
public struct IncrementalMultiplierFrozen
{
    public double Value;

    public string DisplayDescription
    {
        get { return "+" + Math.Round(Value * 100) + "% production"; }
    }

    public static IncrementalMultiplierFrozen Add(IncrementalMultiplierFrozen a, IncrementalMultiplierFrozen b)
    {
        // Bonuses stack by plain addition, so 0.1 and 0.25 give 0.35, shown as +35 %.
        return new IncrementalMultiplierFrozen { Value = a.Value + b.Value };
    }

    /// <summary>
    /// Equality compares the doubles exactly, and GetHashCode uses the same value, so the two stay
    /// consistent.
    /// </summary>
    public static bool operator ==(IncrementalMultiplierFrozen a, IncrementalMultiplierFrozen b) { return a.Value == b.Value; }
    public static bool operator !=(IncrementalMultiplierFrozen a, IncrementalMultiplierFrozen b) { return a.Value != b.Value; }
    public override bool Equals(object obj) { return obj is IncrementalMultiplierFrozen && this == (IncrementalMultiplierFrozen)obj; }
    public override int GetHashCode() { return Value.GetHashCode(); }
}

namespace Incremental
{
    [Serializable]
    public class IncrementalState
    {
        const double ProducedPerPrestigePoint = 1000;
        const double PrestigeBonusPerPoint = 0.05;

        /// <summary>
        /// One slot per IncrementalCurrency member (12), indexed by the enum's int value.
        /// </summary>
        public double[] Amounts = new double[12];
        public List<Building> Buildings = new List<Building>();
        public List<DinoState> DinoStates = new List<DinoState>();
        public double PrestigePoints;
        // Base units made by the buildings this run.
        public double Produced;
        public DateTime LastSaveTime = DateTime.Now;

        public event Action OnChange;
        public event Action<IncrementalUpgrade> OnUnlock;

        /// <summary>
        /// A fresh run, holding just the price of the first building.
        /// </summary>
        public static IncrementalState New()
        {
            var state = new IncrementalState();
            // Every currency starts at zero except the one the first building is priced in, which
            // holds exactly its level-0 price.
            var price = BuildingTypes.List[0].ImproveCostAtLevel(0);
            state.Amounts[(int)price.Currency] = price.Amount.Value;
            return state;
        }

        public int DinosTotal { get { return DinoStates.Count; } }
        public bool UseBartering { get { return LastUnlockedAge().UseBartering; } }
        public bool UseSingleCurrency { get { return LastUnlockedAge().UseSingleCurrency; } }

        public double PrestigePointsGenerated
        {
            // Square root of thousands produced, rounded down: Produced 50,000 gives sqrt(50) ≈
            // 7.07, so 7 points.
            get { return Math.Floor(Math.Sqrt(Produced / ProducedPerPrestigePoint)); }
        }

        public IncrementalMultiplierFrozen MultiplierForPrestigePoints(double points)
        {
            // Each point is worth 5 %: 7 points give Value 0.35.
            return new IncrementalMultiplierFrozen { Value = points * PrestigeBonusPerPoint };
        }

        public IncrementalAmount GetAmount(IncrementalCurrency currency)
        {
            return new IncrementalAmount(currency, Amounts[(int)currency]);
        }

        public bool CanAfford(IncrementalAmount amount)
        {
            return Amounts[(int)amount.Currency] >= amount.Amount.Value;
        }

        public void IncrementAmount(IncrementalAmount amount)
        {
            Add(amount);
            Changed();
        }

        /// <summary>
        /// Trades amount for its worth in the target currency, rounded down.
        /// </summary>
        public void Exchange(IncrementalAmount amount, IncrementalCurrency target)
        {
            // The full amount leaves the source, but only whole units arrive in the target, so any
            // fraction is lost.
            Amounts[(int)amount.Currency] -= amount.Amount.Value;
            Amounts[(int)target] += Math.Floor(GameVars.BaseAmountToCurrency(GameVars.ToBaseAmount(amount).Value, target));
            Changed();
        }

        public Building GetBuildingOfType(BuildingType type)
        {
            foreach (var building in Buildings)
            {
                if (building.TypeName == type.Name) return building;
            }
            return null;
        }

        public IncrementalAmount GetPrice(IncrementalUpgrade upgrade)
        {
            IncrementalAmount price;
            if (upgrade.Type == IncrementalUpgradeType.Dino)
            {
                // Dino prices are indexed by how many dinos are owned, and the last price is
                // reused once the list runs out: with 3 prices, the 4th and later dinos all cost
                // DinoCosts[2].
                price = GameVars.DinoCosts[Math.Min(DinosTotal, GameVars.DinoCosts.Count - 1)];
            }
            else
            {
                var type = BuildingTypes.ByName(upgrade.Name);
                var building = GetBuildingOfType(type);
                // A building not yet built is priced at level 0; an existing one at its current
                // level.
                price = type.ImproveCostAtLevel(building == null ? 0 : building.ImprovementLevel);
            }
            // Only the currency is swapped; the number stays as priced.
            if (UseSingleCurrency) price.Currency = IncrementalCurrency.Money;
            return price;
        }

        public bool CanBuy(IncrementalUpgrade upgrade)
        {
            return CanAfford(GetPrice(upgrade));
        }

        /// <summary>
        /// A building's first buy builds it, later ones improve it by a level. A dino buy adds the next dino.
        /// </summary>
        public bool Buy(IncrementalUpgrade upgrade)
        {
            var price = GetPrice(upgrade);
            if (!CanAfford(price)) return false;
            Amounts[(int)price.Currency] -= price.Amount.Value;

            var unlocked = true;
            if (upgrade.Type == IncrementalUpgradeType.Dino)
            {
                // Dinos are handed out in list order and wrap around, so with 4 dinos the 5th buy
                // repeats the first name.
                var dino = Dinos.List[DinosTotal % Dinos.List.Length];
                var bonus = new IncrementalMultiplierFrozen { Value = dino.Bonus };
                DinoStates.Add(new DinoState { Name = dino.Name, Multipliers = new[] { bonus } });
            }
            else
            {
                var building = GetBuildingOfType(BuildingTypes.ByName(upgrade.Name));
                if (building == null)
                    Buildings.Add(new Building { TypeName = upgrade.Name, ImprovementLevel = 1 });
                else
                {
                    building.ImprovementLevel++;
                    // Improving an existing building does not count as an unlock, so OnUnlock
                    // stays silent.
                    unlocked = false;
                }
            }

            Changed();
            // OnUnlock comes after OnChange, so listeners see the updated state.
            if (unlocked && OnUnlock != null) OnUnlock(upgrade);
            return true;
        }

        public DinoState FindDinoState(string name)
        {
            foreach (var dinoState in DinoStates)
            {
                if (dinoState.Name == name) return dinoState;
            }
            return null;
        }

        /// <summary>
        /// The first age always; each next one once every building of the age before it stands.
        /// </summary>
        public Age LastUnlockedAge()
        {
            // The last age is never checked, since nothing comes after it. The first age that
            // still lacks any of its buildings is returned: if all of age 0 stands but one
            // building of age 1 is missing, age 1 is the answer.
            var ages = Ages.List;
            for (int i = 0; i < ages.Length - 1; i++)
            {
                foreach (var type in BuildingTypes.List)
                {
                    if (type.Age == ages[i].Name && GetBuildingOfType(type) == null) return ages[i];
                }
            }
            return ages[ages.Length - 1];
        }

        public bool AgeUnlocked(Age age)
        {
            return Array.IndexOf(Ages.List, age) <= Array.IndexOf(Ages.List, LastUnlockedAge());
        }

        /// <summary>
        /// Runs the buildings for a frame of game time.
        /// </summary>
        public void Tick(double seconds)
        {
            var changed = false;
            foreach (var building in Buildings)
            {
                building.SecondsSinceLastGeneration += seconds;
                // Only whole periods produce; the rest carries over. With a 2 s period and 5.5 s
                // accumulated, 2 periods are paid and 1.5 s remains.
                var times = Math.Floor(building.SecondsSinceLastGeneration / building.GenerationPeriod);
                if (times < 1) continue;
                building.SecondsSinceLastGeneration -= times * building.GenerationPeriod;
                Add(new IncrementalAmount(building.GenerationCurrency(this), building.GenerationPerPeriod(this) * times));
                changed = true;
            }
            if (changed) Changed();
        }

        /// <summary>
        /// What the buildings make over a span, per currency; nothing is added.
        /// </summary>
        public OfflineProgress Progress(TimeSpan span)
        {
            var diff = new List<IncrementalAmount>();
            foreach (var building in Buildings)
            {
                var amount = new IncrementalAmount(building.GenerationCurrency(this),
                    building.GenerationPerPeriod(this) * Math.Floor(span.TotalSeconds / building.GenerationPeriod));
                var i = 0;
                while (i < diff.Count && diff[i].Currency != amount.Currency) i++;
                if (i < diff.Count)
                    diff[i] = new IncrementalAmount(amount.Currency, diff[i].Amount + amount.Amount);
                else
                    diff.Add(amount);
            }
            return new OfflineProgress { TimeSpan = span, Diff = diff };
        }

        /// <summary>
        /// Starts the next run in place, so listeners stay: the points and the dinos are kept.
        /// </summary>
        public void Prestige()
        {
            PrestigePoints += PrestigePointsGenerated;
            Produced = 0;
            Buildings.Clear();
            // Amounts are refilled with a new run's starting money, which is just the first
            // building's price.
            Amounts = New().Amounts;
            Changed();
        }

        void Add(IncrementalAmount amount)
        {
            Amounts[(int)amount.Currency] += amount.Amount.Value;
            // Only gains count towards prestige, measured in base units, so spending never lowers
            // Produced; amounts given through IncrementAmount count too.
            if (amount.Amount > 0) Produced += GameVars.ToBaseAmount(amount).Value;
        }

        void Changed()
        {
            if (OnChange != null) OnChange();
        }
    }
}
