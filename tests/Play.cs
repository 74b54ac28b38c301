/*
 * Gives every scene test a fresh game: the constructor points GAME_DATA_DIR at a new temp folder
 * and then starts the host, so no save carries over between tests. The helpers drive the scene
 * with text commands through Host.Run, and read or change currency through the static game, rules
 * and save objects.
 */
using System;
using System.IO;
using Incremental;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a fresh start of the game in a new save folder, through the host's scene.</summary>
public class Play
{
    protected const string Hud = "Gui/BuildingStats/StatsTemplate(Clone)/";

    public Play()
    {
        // The variable is set before Host.Start so the game that starts loads and saves in the
        // empty folder.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        Host.Start();
    }

    protected static Gui Views { get { return Gui.Views; } }
    protected static IncrementalState Rules { get { return Game.Instance.Incremental; } }
    protected static SaveData Save { get { return SaveManager.Current; } }

    protected static void Run(params string[] lines)
    {
        // Each command must reply "ok"; any other reply fails the test at that command.
        foreach (string line in lines) Assert.Equal("ok", Host.Run(line));
    }

    protected static void Build(string name)
    {
        Run("tap Game/World/" + name + "/BuildHUD/BuildButton", "tap Gui/BuildingCreate/CloseButton");
    }

    protected static void Give(IncrementalCurrency currency, double amount)
    {
        Rules.IncrementAmount(new IncrementalAmount(currency, amount));
    }

    protected static double Amount(IncrementalCurrency currency)
    {
        return Rules.GetAmount(currency).Amount.Value;
    }

    protected static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    protected static string Text(string path)
    {
        return Find(path).GetComponent<TMP_Text>().text;
    }

    protected static void Rich()
    {
        // Gives 1e9 to each of the currency values 0 to 11, cast from the loop index.
        for (int i = 0; i < 12; i++) Give((IncrementalCurrency)i, 1e9);
    }

    protected static void BuyDinos(int count)
    {
        Rich();
        for (int i = 0; i < count; i++)
        {
            Game.Instance.BuyDino();
            // The unlock view is hidden after every purchase, and a single Host.Settle wait
            // follows the loop.
            Views.DinoUnlock.Hide();
        }
        Host.Wait(Host.Settle);
    }
}
