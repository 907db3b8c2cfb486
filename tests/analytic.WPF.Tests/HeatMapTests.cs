/*
 * Tests how HeatMapViewModel lays out well tiles. Rescale sizes tiles from 1 to 200 by each well's
 * rank in flow rate, not by the rate's value. ApplyFilters keeps the wells that match every filter
 * key, with any listed value allowed within a key. It then sets each remaining well's rate and
 * group key from the chosen metric and grouping, and rescales only those wells. The Well helper
 * starts every tile with FlowRate equal to Qn.
 */
using System.Collections.Generic;
using System.Linq;
using analytic.WPF.Entites;
using analytic.WPF.ViewModels.HeatMap;
using Xunit;

namespace analytic.WPF.Tests
{
    public class HeatMapTests
    {
        private static WellTile Well(string uwi, string shop, string field, double qzh, double qn, string pad = null) =>
            new WellTile { Uwi = uwi, Shop = shop, Field = field, Pad = pad, Qzh = qzh, Qn = qn, FlowRate = qn };

        [Fact]
        public void Rescale_SizesFollowRankNotValue()
        {
            var a = Well("A", "1", "F", 0, 500);
            var b = Well("B", "1", "F", 0, 10);
            var c = Well("C", "1", "F", 0, 20);

            HeatMapViewModel.Rescale(new List<WellTile> { a, b, c });

            // Rates rank 10 < 20 < 500, so the lowest gets 1 and the highest 200. The middle one
            // gets only 1 + 199/1024, far below the midpoint, so sizes climb steeply toward the
            // top rank.
            Assert.Equal(1, b.TileSize);
            Assert.Equal(1 + 199 / 1024.0, c.TileSize, 6);
            Assert.Equal(200, a.TileSize);

            // A lone tile takes the top size.
            var single = Well("S", "1", "F", 0, 0);
            HeatMapViewModel.Rescale(new List<WellTile> { single });
            Assert.Equal(200, single.TileSize);
        }

        [Fact]
        public void ApplyFilters_AndAcrossKeysOrWithinKeyBlankIsNotSet()
        {
            var vm = new HeatMapViewModel();
            var w1 = Well("1", "ЦДНГ-1", "Северное", 10, 5, "К1");
            var w2 = Well("2", "ЦДНГ-1", "Южное", 30, 1, "К2");
            var w3 = Well("3", "ЦДНГ-2", "Северное", 20, 9, "К1");
            // The field is whitespace only and the pad is null; the test expects both to count as
            // "не указано".
            var w4 = Well("4", "ЦДНГ-1", " ", 40, 2, null);
            vm.AllWells.AddRange(new[] { w1, w2, w3, w4 });

            // The shop filter keeps w1, w2 and w4, and the field filter then drops w2 (Южное). The
            // empty pad list applies no filter at all, since w1 and w4 both remain.
            vm.ApplyFilters(new Dictionary<string, List<string>>
            {
                ["shop"] = new List<string> { "ЦДНГ-1" },
                ["field"] = new List<string> { "Северное", "не указано" },
                ["pad"] = new List<string>()
            }, "Qж", "Куст");

            Assert.Equal(new[] { "1", "4" }, vm.Wells.Select(w => w.Uwi).OrderBy(u => u));
            // Qж is the rate now, ranked within the two wells left; the blank pad groups as "не указано".
            Assert.Equal(40, w4.FlowRate);
            Assert.Equal(200, w4.TileSize);
            Assert.Equal(1, w1.TileSize);
            Assert.Equal("К1", w1.GroupKey);
            Assert.Equal("не указано", w4.GroupKey);

            // With no filters all four wells return. Qн makes each rate Qn again, and ЦДНГ groups
            // by shop.
            vm.ApplyFilters(new Dictionary<string, List<string>>(), "Qн", "ЦДНГ");
            Assert.Equal(4, vm.Wells.Count);
            Assert.Equal(9, w3.FlowRate);
            Assert.Equal("ЦДНГ-2", w3.GroupKey);
        }
    }
}
