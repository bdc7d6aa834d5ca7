/*
 * Maps rows of the Timers table and converts them to DTOs. One ToTimerDto overload resolves the
 * category name and key from a preloaded category array, and the other leaves them null.
 * ToReplacementDto treats this product as a replacement for the given timer. It pairs the
 * comma-separated Connections strings of both products by position and derives the plate, rewiring
 * and asterisk flags from those pairs.
 */
using BrateVik.Core.TRT.Models.Dtos;
using SQLite;
using System.Linq;

namespace BrateVik.Core.TRT.Models
{
    [Table(TableName)]
    public class ProductModel : EntityBase
    {
        public const string TableName = "Timers";

        [Column(nameof(CategoryId))]
        public int CategoryId { get; set; }

        [Column(nameof(Image))]
        public string Image { get; set; }

        [Column(nameof(Connections))]
        public string Connections { get; set; }

        [Column(nameof(WiringDiagram))]
        public string WiringDiagram { get; set; }

        [Column(nameof(WallPlate))]
        public string WallPlate { get; set; }

        public TimerDto ToTimerDto()
        {
            return new TimerDto
            {
                Name = this.Name,
                Key = this.Key,
                Image = this.Image,
                WallPlate = this.WallPlate,
            };
        }

        /// <summary>
        /// A linear search per call; if no category matches CategoryId, both category fields are
        /// null.
        /// </summary>
        public TimerDto ToTimerDto(CategoryModel[] categoryArray)
        {
            var category = categoryArray.FirstOrDefault(c => c.Id == this.CategoryId);

            return new TimerDto
            {
                Name = this.Name,
                Key = this.Key,
                Image = this.Image,
                Category = category?.Name,
                CategoryKey = category?.Key
                ,
                WallPlate = this.WallPlate
            };
        }

        public ReplacementOptionDto ToReplacementDto(ProductModel timer)
        {
            var result = new ReplacementOptionDto
            {
                Timer = this.ToTimerDto(),
                WiringDiagram = this.WiringDiagram,
                Connections = this.GetConnections(timer, this),
                IsPlateReplacementNeeded = string.IsNullOrEmpty(timer.WallPlate) || string.IsNullOrEmpty(this.WallPlate) || timer.WallPlate != this.WallPlate
            };

            // A length mismatch also counts, because the extra positions pair a value with null.
            result.IsRewiringNeeded = result.Connections.Any(c => c.Current != c.New);
            // Set when an asterisk appears on either side of any pair; null sides are treated as
            // having none.
            result.HasRFReceiverConnections = result.Connections.Any(c => (c.Current?.Contains("*") ?? false) || (c.New?.Contains("*") ?? false));

            return result;
        }

        private Connection[] GetConnections(ProductModel timer, ProductModel replacement)
        {
            // Both Connections strings must be non-null. Entries are not trimmed, so "A, B" yields
            // " B", which differs from "B".
            var timerConnections = timer.Connections.Split(',');
            var replacementConnections = replacement.Connections.Split(',');
            // The longer list sets the count. "A,B,C" against "A,D" gives three pairs: (A,A),
            // (B,D) and (C,null).
            var count = timerConnections.Length > replacementConnections.Length ? timerConnections.Length : replacementConnections.Length;

            var result = new Connection[count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new Connection
                {
                    Current = timerConnections.ElementAtOrDefault(i),
                    New = replacementConnections.ElementAtOrDefault(i)
                };
            }

            return result;
        }
    }
}
