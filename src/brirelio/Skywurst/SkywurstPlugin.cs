/*
 * A BepInEx plugin that, when loaded, registers the scene bundle stored beside its own assembly
 * with Atlas, which it declares as a dependency at version 1.0.1 or later.
 */
using BepInEx;
using BepInEx.Logging;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace brirelio.Skywurst
{
    [BepInDependency("nrgill28.Atlas", "1.0.1")]
    [BepInPlugin("brirelio.Skywurst", "Skywurst", "0.1.3")]
    [BepInProcess("h3vr.exe")]
    [Description("Built with MeatKit")]
    public class SkywurstPlugin : BaseUnityPlugin
    {

        /// <summary>
        /// Null until Awake runs.
        /// </summary>
        internal static ManualLogSource Logger;

        /// <summary>
        /// Folder holding the plugin's own assembly.
        /// </summary>
        private static readonly string BasePath =
        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);


        void Awake()
        {
            Logger = base.Logger;
            LoadAssets();
        }

        /// <summary>
        /// Points at the file named skywurst in that folder.
        /// </summary>
        private void LoadAssets() =>
            Atlas.AtlasPlugin.RegisterScene(Path.Combine(BasePath, "skywurst"));
    }

}
