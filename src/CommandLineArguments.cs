/*
 * Holds the launch options that the CommandLine parser fills from the process arguments: each
 * attributed property maps one long option name to a value, and the OptionArray properties take
 * several values after one flag. Properties without a DefaultValue still start at the type
 * default, so every bool here is false unless its flag is passed, and the strings and arrays stay
 * null when their option is absent.
 */
using Cyrotor.Framework.Networking;
using CommandLine;
namespace Cyrotor.Mercury
{
    public class CommandLineArguments
    {
        [OptionArray("downloadablecontent", Required = false, HelpText = "Activates those downloadable contents only.")]
        public string[] DownloadableContent { get; set; }

        [OptionArray("forceanalytics", Required = false, HelpText = "Force to enable a specific analytic parts: ai, autotest, public")]
        public string[] ForceAnalytics { get; set; }

        [Option("loadgame", Required = false, HelpText = "Load the given save file.")]
        public string LoadGame { get; set; }

        [Option("loadlatest", Required = false, HelpText = "Load the lastest save file.")]
        public bool LoadLatest { get; set; }

        [Option("noanalytics", DefaultValue = false, Required = false, HelpText = "Disables all analytics from being sent")]
        public bool NoAnalytics { get; set; }

        [Option("noregistry", Required = false, HelpText = "Don't load the user registry. The application registry will still be loaded.")]
        public bool NoRegistry { get; set; }

        [Option("novideo", DefaultValue = false, Required = false, HelpText = "Disable and skip all the videos.")]
        public bool NoVideo { get; set; }

        [Option("opendev", DefaultValue = false, Required = false, HelpText = "Use the G2G connection screen, the TGA main menu, play Jeff videos, etc.")]
        public bool OpenDev { get; set; }

        [Option("press", DefaultValue = false, Required = false, HelpText = "Use the Scenario main menu.")]
        public bool Press { get; set; }

        [Option("forceftux", DefaultValue = false, Required = false, HelpText = "Reset FTUX done status in user registery.")]
        public bool ForceFTUX { get; set; }

        [Option("oldlobby", DefaultValue = false, Required = false, HelpText = "Load the old lobby screen.")]
        public bool OldLobby { get; set; }

        /// <summary>
        /// Also accepts the short form -m, and takes each value after it as a runtime module name.
        /// </summary>
        [OptionArray('m', "modulenames", Required = false, HelpText = "Load the named runtime modules.")]
        public string[] RuntimeModuleNames { get; set; }

        /// <summary>
        /// Carries no option attribute, so the parser does not set it; it starts at
        /// NetworkIdentifier.Zero and changes only if other code assigns it.
        /// </summary>
        public NetworkIdentifier ConnectLobby { get; set; } = NetworkIdentifier.Zero;
    }
}
