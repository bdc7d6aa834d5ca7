using System.Collections.Generic;

namespace BrateVik.Core.EHW.Models.Dtos
{
    /// <summary>
    /// One product to resolve: its path is matched against ProductField paths and its attributes
    /// against criteria values.
    /// </summary>
    public class ProductFieldRequestDto
    {
        public string ProductId { get; set; }

        public string PthMdmPath { get; set; }

        public Dictionary<string, string> Attributes { get; set; }
    }
}
