/*
 * Flat view of a timer product. Category and CategoryKey stay null unless the category-aware
 * conversion filled them.
 */
namespace BrateVik.Core.TRT.Models.Dtos
{
    public class TimerDto
    {
        public string Name { get; set; }

        public string Key { get; set; }

        public string Image { get; set; }

        public string Category { get; set; }

        public string CategoryKey { get; set; }

        public string WallPlate { get; set; }
    }
}
