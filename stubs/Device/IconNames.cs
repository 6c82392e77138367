// The stand-in for the phone's renderer and touch screen: a phone draws icon-font glyphs (private
// use characters) as pictures; the text screen names them by the app resource that holds them
// (e.g. "icon IconHome") and leaves them out of text that has words beside them.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace TalveVio.Device
{
    internal sealed class IconNames
    {
        private readonly Dictionary<string, string> byGlyph = new Dictionary<string, string>();
        private ResourceDictionary readFrom;

        public static bool HasIcon(string text)
        {
            return text != null && text.EnumerateRunes().Any(IsIcon);
        }

        /// <summary>
        /// The text as one line: icon glyphs out, white space collapsed. Text that is only icons
        /// becomes "icon NAME".
        /// </summary>
        public string Show(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            if (!HasIcon(text))
            {
                return OneLine(text);
            }
            var words = new StringBuilder();
            foreach (var rune in text.EnumerateRunes().Where(x => !IsIcon(x)))
            {
                words.Append(rune.ToString());
            }
            var rest = OneLine(words.ToString());
            return rest.Length > 0 ? rest : "icon " + Name(text.Trim());
        }

        /// <summary>The resource key that holds the glyph, or its code point.</summary>
        public string Name(string glyph)
        {
            Load();
            if (glyph != null && this.byGlyph.TryGetValue(glyph, out var key))
            {
                return key;
            }
            var first = (glyph ?? string.Empty).EnumerateRunes().FirstOrDefault();
            return $"U+{first.Value:X4}";
        }

        private static bool IsIcon(Rune rune)
        {
            return (rune.Value >= 0xE000 && rune.Value <= 0xF8FF) || rune.Value >= 0xF0000;
        }

        private static string OneLine(string text)
        {
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private void Load()
        {
            var resources = Application.Current?.Resources;
            if (resources == null || (resources == this.readFrom && this.byGlyph.Count > 0))
            {
                return;
            }
            this.readFrom = resources;
            this.byGlyph.Clear();
            Read(resources);
        }

        private void Read(ResourceDictionary dictionary)
        {
            foreach (var pair in dictionary)
            {
                var glyph = pair.Value is FontImageSource font ? font.Glyph : pair.Value as string;
                if (glyph != null && HasIcon(glyph) && !this.byGlyph.ContainsKey(glyph.Trim()))
                {
                    this.byGlyph[glyph.Trim()] = pair.Key;
                }
            }
            foreach (var merged in dictionary.MergedDictionaries)
            {
                Read(merged);
            }
        }
    }
}
