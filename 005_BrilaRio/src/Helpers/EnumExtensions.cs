using System.Collections.Generic;

namespace BrilaRio.Helpers
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Language name (a resource key) to culture name.
        /// </summary>
        public static Dictionary<string, string> GetLanguageList()
        {
            return new Dictionary<string, string>
            {
                ["English"] = "en",
                ["Spanish"] = "es"
            };
        }
    }
}
