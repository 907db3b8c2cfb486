/*
 * Result shape of the activeWells query, holding the returned well rows.
 */
using analytic.WPF.Entites;

namespace analytic.WPF.ViewModels.HeatMap
{
    public class WellsResponse
    {
        public WellDto[] ActiveWells { get; set; }
    }
}
