// Stand-in for I2 Localization: English terms read from the project's Resources/I2Languages.txt (lines of Term=Text).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms;

        /// <summary>Objects a translation may name, such as the font of a language.</summary>
        public static List<Object> Assets = new List<Object>();

        /// <summary>The English text of a term, or null when the term is unknown.</summary>
        public static string GetTranslation(string term)
        {
            if (terms == null)
            {
                terms = new Dictionary<string, string>();
                TextAsset asset = Resources.Load<TextAsset>("I2Languages");
                foreach (string line in asset.text.Split('\n'))
                {
                    int split = line.IndexOf('=');
                    if (split > 0) terms[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
                }
            }
            string text;
            return term != null && terms.TryGetValue(term, out text) ? text : null;
        }

        /// <summary>The asset whose name is the term's translation.</summary>
        public static T GetTranslatedObject<T>(string term) where T : Object
        {
            string name = GetTranslation(term);
            foreach (Object asset in Assets)
            {
                if (asset is T && asset.name == name) return (T)asset;
            }
            return null;
        }
    }

    public static class ScriptLocalization
    {
        public static string NotificationGift { get { return LocalizationManager.GetTranslation("NotificationGift"); } }
        public static string AdBoostVideoUnavailable { get { return LocalizationManager.GetTranslation("AdBoostVideoUnavailable"); } }
        public static string AdBoostVideosNone { get { return LocalizationManager.GetTranslation("AdBoostVideosNone"); } }
        public static string AdBoostVideosLeftSingular { get { return LocalizationManager.GetTranslation("AdBoostVideosLeftSingular"); } }
        public static string AdBoostVideosLeft { get { return LocalizationManager.GetTranslation("AdBoostVideosLeft"); } }
        public static string PhotoShareText { get { return LocalizationManager.GetTranslation("PhotoShareText"); } }
    }
}
