using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Fills the text beside it from a template with {Name} fields. Every setter writes the text at
/// once, so Apply is only needed after changing the template. Without a template the values are
/// shown in the order they were first set.
/// </summary>
public class TextSource : MonoBehaviour
{
    public string Template;
    public string LocalizedKey;

    List<string> names = new List<string>();
    Dictionary<string, string> values = new Dictionary<string, string>();
    TMP_Text text;

    public bool IsLocalized
    {
        get { return !string.IsNullOrEmpty(LocalizedKey) && I2.Loc.LocalizationManager.GetTranslation(LocalizedKey) != null; }
    }

    public void SetString(string name, string value)
    {
        if (!values.ContainsKey(name)) names.Add(name);
        values[name] = value;
        Apply();
    }

    public void SetInteger(string name, int value)
    {
        SetString(name, value.ToString(CultureInfo.InvariantCulture));
    }

    public void SetBigNum(string name, BigNum value)
    {
        SetString(name, GuiHelper.FormatBigNum(value));
    }

    public void SetBigNumShort(string name, BigNum value)
    {
        SetString(name, GuiHelper.FormatBigNumShort(value));
    }

    public void SetTimeSpan(string name, TimeSpan value)
    {
        SetString(name, GuiHelper.TimeToString(value));
    }

    public void SetText(string template)
    {
        Template = template;
        Apply();
    }

    public void SetLocalizedKey(string key)
    {
        LocalizedKey = key;
        SetText(I2.Loc.LocalizationManager.GetTranslation(key));
    }

    public void Apply()
    {
        if (text == null)
        {
            text = GetComponent<TMP_Text>();
        }
        if (text == null)
        {
            text = gameObject.AddComponent<TextMeshProUGUI>();
        }
        if (Template == null && !string.IsNullOrEmpty(LocalizedKey))
        {
            Template = I2.Loc.LocalizationManager.GetTranslation(LocalizedKey);
        }
        string result = Template;
        if (result == null)
        {
            var parts = new List<string>();
            foreach (string name in names) parts.Add(values[name]);
            result = string.Join(" ", parts);
        }
        else
        {
            foreach (var pair in values) result = result.Replace("{" + pair.Key + "}", pair.Value);
        }
        text.text = result;
    }
}

public static class GuiHelper
{
    static readonly string[] suffixes = { "", "K", "M", "B", "T", "aa", "ab", "ac", "ad", "ae", "af" };

    public static string CurrencySprite(IncrementalCurrency currency)
    {
        return "<sprite name=" + currency + ">";
    }

    /// <summary>Hours, minutes and seconds: 1 h 2 min 3 s shows as 1:02:03.</summary>
    public static string TimeToString(TimeSpan time)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    public static string FormatBigNum(BigNum value)
    {
        return Math.Floor(value.Value).ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>Three figures and a suffix per thousand: 12345 shows as 12.3K.</summary>
    public static string FormatBigNumShort(BigNum value)
    {
        double v = Math.Floor(value.Value);
        int i = 0;
        while (Math.Abs(v) >= 1000 && i < suffixes.Length - 1)
        {
            v /= 1000;
            i++;
        }
        string format = i == 0 || Math.Abs(v) >= 100 ? "0" : Math.Abs(v) >= 10 ? "0.#" : "0.##";
        return (Math.Floor(v * 100) / 100).ToString(format, CultureInfo.InvariantCulture) + suffixes[i];
    }

    /// <summary>
    /// Periods above 1.5 s show the amount per period, shorter ones the amount per second; the other
    /// text is hidden.
    /// </summary>
    public static void FormatGenerationNoCurrency(TextSource continuous, TextSource discrete, BigNum perPeriod, double period)
    {
        bool isDiscrete = period > 1.5;
        continuous.gameObject.SetActive(!isDiscrete);
        discrete.gameObject.SetActive(isDiscrete);
        if (isDiscrete)
        {
            discrete.SetBigNumShort("Amount", perPeriod);
            discrete.SetString("Period", "/ " + period.ToString("0.#", CultureInfo.InvariantCulture) + "s");
        }
        else
        {
            continuous.SetBigNumShort("Amount", perPeriod.Value / period);
            continuous.SetString("Period", "/s");
        }
    }
}

public static class LocalizationHelper
{
    /// <summary>Gives the text the font of the current language.</summary>
    public static void LocalizeFont(TMP_Text text)
    {
        TMP_FontAsset font = I2.Loc.LocalizationManager.GetTranslatedObject<TMP_FontAsset>("Font");
        if (font != null)
        {
            text.font = font;
        }
    }
}
