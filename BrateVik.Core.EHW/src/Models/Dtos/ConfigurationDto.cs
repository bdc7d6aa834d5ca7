/*
 * Settings returned for one country, with a map from each source category to its suggested
 * categories.
 */
using System.Collections.Generic;

namespace BrateVik.Core.EHW.Models.Dtos
{
    public class ConfigurationDto
    {
        public string AllowedProductLine { get; set; }

        public string Category { get; set; }

        public Dictionary<string, string[]> CategorySuggestionMap { get; set; }
    }
}
