/*
 * Asynchronous read contract for the timer list and for the replacement options of one timer key.
 */
using BrateVik.Core.TRT.Models.Dtos;
using System.Threading.Tasks;

namespace BrateVik.Core.TRT
{
    public interface IDCSTRTProvider
    {
        Task<TimerDto[]> GetTimers();

        Task<ReplacementDto> GetReplacements(string timerKey);
    }
}
