using System.Collections.Generic;

namespace BrateVik.Core.EW.Models.Dtos
{
    /// <summary>
    /// Product Field Request data transfer object
    /// </summary>
    public class ProductFieldRequestDto
    {
        #region Properties

        /// <summary>
        /// The product id
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Path MDM
        /// </summary>
        public string PthMdmPath { get; set; }

        /// <summary>
        /// Product attributes
        /// </summary>
        public  Dictionary<string, string> Attributes { get; set; }

        #endregion
    }
}
