using System.Collections.Generic;

namespace BrateVik.Core.EW.Models.Dtos
{
    /// <summary>
    /// Configuration data tranfer object
    /// </summary>
    public class ConfigurationDto
    {
        #region Properties
        /// <summary>
        /// Allowed product lines
        /// </summary>
        public string[] AllowedProductLines { get; set; }
        /// <summary>
        /// Category suggestion map
        /// </summary>
        public Dictionary<string,string[]> CategorySuggestionMap { get; set; }

        /// <summary>
        /// Categories
        /// </summary>
        public List<CategoryDto> Categories { get; set; } = new List<CategoryDto>();
        #endregion
    }
}
