namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// A country the user can pick: its name, two-letter ISO 3166 code and telephone dialling code.
    /// </summary>
    public class CountryModel
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public string DialCode { get; set; }

        /// <summary>
        /// The country's flag as an emoji, made from the two letters of Code; empty when Code is
        /// not two letters.
        /// </summary>
        public string FlagEmoji
        {
            get
            {
                if (Code == null || Code.Length != 2)
                {
                    return string.Empty;
                }
                var flag = string.Empty;
                foreach (var letter in Code.ToUpperInvariant())
                {
                    if (letter < 'A' || letter > 'Z')
                    {
                        return string.Empty;
                    }
                    flag += char.ConvertFromUtf32(0x1F1E6 + (letter - 'A'));
                }
                return flag;
            }
        }
    }
}
