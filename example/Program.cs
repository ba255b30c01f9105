// The start: plays the host's part and no more. It sets the host stand-in's data folder, loads the
// plugin in an application domain of its own whose configuration file is the plugin's
// Resto.Front.Api.AlmeRex.dll.config, constructs its IFrontPlugin there, then disposes it. The
// plugin's log goes to the console.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Resto.Front.Api;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var plugin = Path.Combine(folder, "Resto.Front.Api.AlmeRex.dll");
            var data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "AlmeRex");
            Directory.CreateDirectory(data);

            var domain = AppDomain.CreateDomain("AlmeRex", null, new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = plugin + ".config"
            });
            var host = (PluginHost)domain.CreateInstanceAndUnwrap(typeof(PluginHost).Assembly.FullName, typeof(PluginHost).FullName);
            Console.WriteLine("Host: loading " + plugin + ", data folder " + data);
            host.Run(plugin, data);
            AppDomain.Unload(domain);
        }
    }

    /// <summary>The host's side inside the plugin's application domain.</summary>
    public class PluginHost : MarshalByRefObject
    {
        public void Run(string pluginPath, string dataFolder)
        {
            PluginContext.Integration.DataStorageDirectoryPath = dataFolder;
            var type = Assembly.LoadFrom(pluginPath).GetTypes().Single(t => typeof(IFrontPlugin).IsAssignableFrom(t));
            var plugin = (IFrontPlugin)Activator.CreateInstance(type);
            Console.WriteLine("Host: {0} constructed; shut down: {1}; menu buttons: {2}", type.Name, PluginContext.IsShutDown, PluginContext.Operations.Buttons.Count);
            plugin.Dispose();
            Console.WriteLine("Host: {0} disposed", type.Name);
        }
    }
}
