/*
 * Maps country labels in indicator text to flag images through a fixed table. FindLabel scans the
 * table in declaration order and returns the first country whose label appears anywhere in the
 * text. RemoveLabel strips only that one label, and Icon loads the flag resource named after the
 * country code.
 */
using System;
using System.Drawing;
using DaldeVia.Properties;

namespace DaldeVia
{
    /// <summary>
    /// 経済指標の本文にある国のラベル "(米)" などと、その国旗。
    /// </summary>
    internal sealed class CountryData
    {
        /// <summary>
        /// Order decides matches: in "(米)GDP(日)" only (米) is found, because it comes first in the
        /// table.
        /// </summary>
        private static readonly CountryData[] countries = new CountryData[]
        {
            new CountryData("(米)", "US"),
            new CountryData("(日)", "JP"),
            new CountryData("(欧)", "EU"),
            new CountryData("(英)", "GB"),
            new CountryData("(独)", "DE"),
            new CountryData("(仏)", "FR"),
            new CountryData("(豪)", "AU"),
            new CountryData("(NZ)", "NZ"),
            new CountryData("(加)", "CA"),
            new CountryData("(スイス)", "CH"),
            new CountryData("(中)", "CN"),
            new CountryData("(香港)", "HK"),
            new CountryData("(印)", "IN"),
            new CountryData("(メキシコ)", "MX"),
            new CountryData("(トルコ)", "TR"),
            new CountryData("(南ア)", "ZA"),
        };

        private readonly string label;
        private readonly string code;

        private CountryData(string label, string code)
        {
            this.label = label;
            this.code = code;
        }

        /// <summary>
        /// 国旗の画像 (flag_XX リソース)
        /// </summary>
        public Image Icon
        {
            // Looks up a resource such as "flag_US"; ResourceManager.GetObject returns null when
            // no such resource exists.
            get { return (Image)Resources.ResourceManager.GetObject("flag_" + this.code, Resources.Culture); }
        }

        /// <summary>
        /// テキストにラベルのある国。なければ null。
        /// </summary>
        public static CountryData FindLabel(string text)
        {
            // Returns null when no label is found; a null text throws in Contains.
            return Array.Find(countries, (country) => text.Contains(country.label));
        }

        /// <summary>
        /// テキストから国のラベルを取り除きます。
        /// </summary>
        public static string RemoveLabel(string text)
        {
            CountryData country = FindLabel(text);
            // Replace removes every copy of the first label found but leaves any others:
            // "(米)GDP(日)" becomes "GDP(日)".
            return (country == null) ? text : text.Replace(country.label, "");
        }
    }
}
