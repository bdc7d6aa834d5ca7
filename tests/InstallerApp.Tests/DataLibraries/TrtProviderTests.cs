/*
 * Tests DCSTRTProvider: listing the timers that have replacement mappings, and building
 * replacement options. Each option pairs old and new connections and sets the rewiring, plate and
 * RF flags. The Timer helper derives each key and wiring diagram from the name and id.
 */
using System.Linq;
using System.Threading.Tasks;
using BrateVik.Core.TRT;
using BrateVik.Core.TRT.Models;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class TrtProviderTests
    {
        /// <summary>
        /// "Old Timer" gets the key "old-timer" and the wiring diagram "w1".
        /// </summary>
        private static ProductModel Timer(int id, string name, int category, string connections, string plate) => new ProductModel
        { Id = id, Name = name, Key = name.ToLower().Replace(' ', '-'), CategoryId = category, Connections = connections, WallPlate = plate, WiringDiagram = $"w{id}" };

        /// <summary>
        /// Timer 3's category 9 has no row, and timer 4 has no mapping rows. Timer 1 maps to 3 and
        /// to 2, and timer 2 maps to 3.
        /// </summary>
        private static TempDb Db() => new TempDb()
            .With(Timer(1, "Old Timer", 1, "L,N,1,2", "A"),
                  Timer(2, "New Timer", 1, "L,N,1,2", "A"),
                  Timer(3, "RF Timer", 9, "L,N,*1", "B"),
                  Timer(4, "Unmapped", 1, "L,N", "A"))
            .With(new CategoryModel { Id = 1, Name = "Mechanical", Key = "mechanical" })
            .With(new TimerMappingModel { TimerModelId = 1, TimerReplacementModelId = 3 },
                  new TimerMappingModel { TimerModelId = 1, TimerReplacementModelId = 2 },
                  new TimerMappingModel { TimerModelId = 2, TimerReplacementModelId = 3 });

        [Fact]
        public async Task Timers_OnlyMappedOnes_WithCategory()
        {
            using var db = Db();
            // Only timers that appear as TimerModelId are listed, so RF Timer and Unmapped are
            // left out.
            var result = await new DCSTRTProvider(db).GetTimers();

            // "old-timer" has two mapping rows and is listed once.
            Assert.Equal(new[] { "new-timer", "old-timer" }, result.Select(t => t.Key).OrderBy(k => k));
            var old = result.First(t => t.Key == "old-timer");
            // Category name and key come through CategoryId 1.
            Assert.Equal(("Mechanical", "mechanical", "A"), (old.Category, old.CategoryKey, old.WallPlate));
        }

        [Fact]
        public async Task Replacements_PairConnectionsAndSetFlags()
        {
            using var db = Db();
            var provider = new DCSTRTProvider(db);
            var result = await provider.GetReplacements("old-timer");

            Assert.Equal("Old Timer", result.Timer.Name);
            // Timer 1's mapping rows were inserted 3 first, but the new timer is expected first.
            Assert.Equal(new[] { "new-timer", "rf-timer" }, result.Replacements.Select(r => r.Timer.Key));
            var same = result.Replacements[0];
            // The option carries the replacement's wiring diagram, not the old timer's.
            Assert.Equal("w2", same.WiringDiagram);
            Assert.False(same.IsRewiringNeeded || same.IsPlateReplacementNeeded || same.HasRFReceiverConnections);
            var rf = result.Replacements[1];
            // Connections pair by position. "L,N,1,2" against "L,N,*1" leaves the fourth with
            // nothing on the new side.
            Assert.Equal(new[] { "L>L", "N>N", "1>*1", "2>" }, rf.Connections.Select(c => $"{c.Current}>{c.New}"));
            // A third position that differs means rewiring, and plate A against B means a new
            // plate. Only the new list has a '*'-prefixed connection.
            Assert.True(rf.IsRewiringNeeded && rf.IsPlateReplacementNeeded && rf.HasRFReceiverConnections);
            // The key match is case-sensitive, so "Old-Timer" finds nothing and gives null.
            Assert.Null(await provider.GetReplacements("Old-Timer"));
        }

        // Equal plates need no new plate; an empty plate on both sides still does.
        [Theory]
        [InlineData("A", "A", false)]
        [InlineData("A", "B", true)]
        [InlineData("", "", true)]
        public async Task Replacements_PlateFlag(string oldPlate, string newPlate, bool needed)
        {
            using var db = new TempDb()
                .With(Timer(1, "T1", 1, "L,N", oldPlate), Timer(2, "T2", 1, "L,N", newPlate))
                .With(new TimerMappingModel { TimerModelId = 1, TimerReplacementModelId = 2 });
            // "t1" is the key that Timer builds from "T1".
            var option = Assert.Single((await new DCSTRTProvider(db).GetReplacements("t1")).Replacements);

            Assert.Equal(needed, option.IsPlateReplacementNeeded);
            // Both timers have "L,N", so no rewiring is needed whatever the plates are.
            Assert.False(option.IsRewiringNeeded);
        }
    }
}
