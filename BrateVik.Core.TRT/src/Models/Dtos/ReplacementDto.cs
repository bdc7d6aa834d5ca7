/*
 * Result of one replacement lookup: the looked-up timer and its candidate replacements.
 */
namespace BrateVik.Core.TRT.Models.Dtos
{
    public class ReplacementDto
    {
        public TimerDto Timer { get; set; }
        public ReplacementOptionDto[] Replacements { get; set; }
    }
}
