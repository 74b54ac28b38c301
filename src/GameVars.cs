/*
 * Holds global tuning constants and builds the dino cost table once, in the static constructor.
 * The table grows a base amount geometrically and converts each step into a currency through
 * ExchangeRates. BaseAmountToCurrency divides by the same rate that ToBaseAmount multiplies by, so
 * the two convert back and forth between a currency and the base unit.
 */
using System;
using System.Collections.Generic;

public class GameVars
{
    public static int BaseTapDistance = 10;
    public static TimeSpan GDPTimeSpan = TimeSpan.FromDays(5);
    public static readonly int LevelUpIteration = 25;
    public static readonly double LevelUpIterationTimeMultiplier = 0.6f;
    public static readonly List<IncrementalAmount> DinoCosts;

    public static readonly TimeSpan AdBoostTimeSpan = TimeSpan.FromHours(4);
    public static readonly int DefaultAdBoostMultiplier = 2;
    public static readonly int MaxAdBoostPerDay = 6;

    public static readonly TimeSpan MinUfoRewardTime = TimeSpan.FromMinutes(2);
    public static readonly TimeSpan MaxUfoRewardTime = TimeSpan.FromMinutes(20);

    public static readonly TimeSpan TimeBetweenRateUs = TimeSpan.FromDays(3);

    /// <summary>
    /// Indexed by the IncrementalCurrency value, so a currency whose value is outside 0..11 throws
    /// when converted.
    /// </summary>
    public static readonly int[] ExchangeRates = new int[]
    {
        1,
        5,
        7 * 5, // 35
        6 * 35, // 210
        8 * 210, // 1680
        4 * 1680, // 6720
        6 * 6720, // 40320
        210,
        362880,
        6 * 362880, // 2177280
        10 * 2177280, // 21772800
        8 * 21772800, // 174182400
    };

    /// <summary>
    /// Field initializers, ExchangeRates among them, run before this body, so the rates are ready
    /// here.
    /// </summary>
    static GameVars()
    {
        var amount = 10d;

        DinoCosts = new List<IncrementalAmount>();
        var i = 0;
        // Seven currencies times five steps give 35 costs. In currency 0 (rate 1) the amount goes
        // 10, 42, 176, 739, 3104. The next step, 13037, falls in currency 1 and becomes 2607.4
        // before rounding.
        for (var c = 0; c < 7; c++)
        {
            var currency = (IncrementalCurrency)c;
            for (var j = 0; j < 5; j++)
            {
                var cost = new IncrementalAmount(currency, BaseAmountToCurrency(amount, currency));

                // Rounded because it looks nicer visually
                cost.Amount = cost.Amount.Round();

                DinoCosts.Add(cost);
                // The running amount is rounded at every step, so later costs grow from rounded
                // values rather than exact powers of 4.2.
                amount = Math.Round(amount * DinoCostMultiplier(i));
                i++;
            }
        }
    }

    public static double DinoCostMultiplier(int count)
    {
        return 4.2;
    }

    public static double BaseAmountToCurrency(double amount, IncrementalCurrency currency)
    {
        return amount / ExchangeRates[(int)currency];
    }

    public static BigNum ToBaseAmount(IncrementalAmount amount)
    {
        return amount.Amount * ExchangeRates[(int)amount.Currency];
    }
}
