/*
 * Builds and disposes the AlmeRex plugin under the PluginContext host stub and checks the exact
 * log: the configuration loads, licensing blocks the register and the plugin asks to shut down
 * without adding buttons.
 */
using Resto.Front.Api;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.AlmeRex.Tests
{
    public class StartTests
    {
        [Fact]
        public void ConstructedUnderTheHostItLoadsItsConfigurationAndStopsAtTheLicence()
        {
            // PluginContext state is shared between tests, so it is reset here first, and the
            // assembly attribute runs tests one at a time.
            PluginContext.IsShutDown = false;
            PluginContext.Log.Lines.Clear();

            new AlmeRex().Dispose();

            Assert.Equal(new[]
            {
                "INFO  Plugin configuration loaded",
                "WARN  Cash register 'MilaZa' can't be registered: the plugin's licence module is not licensed on this host.",
                "INFO  Host: the plugin asked to shut down"
            }, PluginContext.Log.Lines);
            Assert.True(PluginContext.IsShutDown);
            Assert.Empty(PluginContext.Operations.Buttons);
        }
    }
}
