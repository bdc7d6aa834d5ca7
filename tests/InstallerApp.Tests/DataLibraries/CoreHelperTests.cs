/*
 * Checks three shared helpers: turning names into keys, a provider that reuses the connection from
 * its data source across queries, and a JSON converter for decimal values whose reading and
 * writing must not depend on the current culture.
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Core.Helpers;
using BrateVik.Core.HBT;
using BrateVik.Core.HBT.Models;
using Newtonsoft.Json;
using SQLite;
using Xunit;

namespace InstallerApp.Tests.DataLibraries
{
    public class CoreHelperTests
    {
        /// <summary>
        /// Keys are trimmed and lower-cased. Spaces, slashes and quotes become hyphens, and a run
        /// of them collapses to one hyphen, as " -- " shows. Brackets and characters such as ™ or Ö
        /// are kept. Blank or null names give null.
        /// </summary>
        [Theory]
        [InlineData("DN 10 (3/8\")", "dn-10-(3-8-)")]
        [InlineData("  AB-QM™ -- Öko  ", "ab-qm™-öko")]
        [InlineData(" ", null)]
        [InlineData(null, null)]
        public void StringToId_Keys(string? name, string? key) => Assert.Equal(key, DescribedEntityHelper.StringToId(name));

        [Fact]
        public async Task ConnectionBuffer_ProviderAsksItsDataProviderOnce()
        {
            using var db = new TempDb().With(new BalancingParametersModel { BalancingTypeId = 1, ValveId = 1, SizeId = 1 });
            var provider = new DCSHBTProvider(db);
            Assert.Single(await provider.GetBalancingParameters(1, 1, 1));
            // The second query finds no row for size 2 but still runs, so the connection is needed
            // a second time.
            Assert.Empty(await provider.GetBalancingParameters(1, 1, 2));

            // ConnectionRequests stays at 1 after two queries, which shows the provider gets the
            // connection on first use and then reuses it.
            Assert.Equal(1, db.ConnectionRequests);
        }

        [Theory]
        [InlineData("\"0,5\"", 0.5)]
        [InlineData("\" 1.25 \"", 1.25)]
        [InlineData("2", 2.0)]
        [InlineData("\"\"", null)]
        [InlineData("null", null)]
        public void DecimalPointConverter_ReadsBalancingParameter(string json, double? value)
        {
            var previous = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so any culture-bound parsing or
            // formatting would show here. "0,5" and "1.25" must both read, and output must still
            // use a point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var model = JsonConvert.DeserializeObject<BalancingParametersModel>($"{{\"HandleSetting\":{json}}}");
                Assert.Equal(value, model.HandleSetting);
                // Writing must give a bare number with a point, 2.5, not a quoted value or one
                // with a comma.
                Assert.Contains("\"HandleSetting\":2.5,", JsonConvert.SerializeObject(new BalancingParametersModel { HandleSetting = 2.5 }));
            }
            finally { CultureInfo.CurrentCulture = previous; }
        }
    }
}
