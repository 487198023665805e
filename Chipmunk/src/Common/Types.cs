#pragma warning disable 1591

using System;

namespace Chipmunk.Common
{
    /// <summary>
    /// Represents a visualization format.
    /// </summary>
    public enum VisualizeFormat
    {
        /// <summary>
        /// None is 0, so an unset VisualizeFormat reads as None.
        /// </summary>
        None,
        Xml,
        Xhtml,
        Html,
        Text,
        Url
    }


    public enum ScriptingHostResult
    {
        OK,
        Error,
        Empty

    }

    internal enum Language
    {
        Lua,
        CSharp,
        Json
    }

    /// <summary>
    /// Represents each CommandType that can be selected for a Command.
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// No type is selected
        /// </summary>
        None = -1,
        /// <summary>
        /// Enable Another command type, selected by ReferencedCommand Property.
        /// </summary>
        Enable,
        /// <summary>
        /// Disable Another command type, selected by ReferencedCommand Property.
        /// </summary>
        Disable,
        /// <summary>
        /// Go to Another command type, selected by ReferencedCommand Property.
        /// </summary>
        GoTo,
        /// <summary>
        /// Wait some number of Milliseconds, selected by WaitCount Property.
        /// </summary>
        Wait,
        /// <summary>
        /// Executes a C# or Lua script.
        /// </summary>
        Script,
        /// <summary>
        /// Execute a Program on the system.
        /// </summary>
        Execute,
        /// <summary>
        /// Shutdown or restart Chipmunk or the computer Chipmunk is running on.
        /// </summary>
        Shutdown,

        /// <summary>
        /// Members count up from Enable = 0, so Plugin is 7. Inserting a member before it changes
        /// the values that follow.
        /// </summary>
        Plugin

    }

    /// <summary>
    /// Represents each EventType that can be selected for a Event.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Triggers when Chipmunk starts, unless Chipmunk's startup settings prevent this from happening.
        /// </summary>
        OnChipmunkOpen,
        /// <summary>
        /// Triggers when Chipmunk shuts down.
        /// </summary>
        OnChipmunkClose,
        /// <summary>
        /// Triggers when Chipmunk begins to run in response to an event that tells it to resume, unless Chipmunk's startup settings prevent this from happening.
        /// </summary>
        OnChipmunkResume,
        /// <summary>
        /// Triggers when the sunrise is reached for the current day.
        /// </summary>
        OnChipmunkDawn,
        /// <summary>
        /// Triggers when the sunset is reached for the current day.
        /// </summary>
        OnChipmunkDusk,
        /// <summary>
        /// Gets reserved for internal use.
        /// </summary>
        OnScriptingEngineReset

    }

    /// <summary>
    /// Represents the <see cref="Chipmunk.Common.FileType"/> Chipmunk is currently opening.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// When no file type has been determined, this is the default value.
        /// </summary>
        None, 
        /// <summary>
        /// New style commandtree files have the commandtree schema (default.commandtree).
        /// </summary>
        New,
        /// <summary>
        /// Old style commandtree files do not have the commandtree schema (settings.ini).
        /// </summary>
        Old
    }

    internal enum LogCategoryType
    {
        Event,
        Message,
        Internal
    }

    /// <summary>
    /// Each member is one bit, so masks such as Macro|Command test membership. The names Root to
    /// Event must match MenuGroup members, because DisplayMenu parses one into the other by name.
    /// </summary>
    [Flags]
    public enum NodeType
    {
        Root = 1,
        Folder = 8,
        Macro = 16,
        Command = 32,
        Event = 64,
        Payload = 128,
        Variable = 256

    }

    /// <summary>
    /// Each member is the set of MenuItemType bits allowed for the node type of the same name.
    /// Folder is 8|16|32|2|4 = 62. Root only allows adding folders, and cannot be deleted or
    /// renamed.
    /// </summary>
    [Flags]
    public enum MenuGroup
    {
        Root = MenuItemType.Folder,
        Folder = MenuItemType.Folder | MenuItemType.Macro | MenuItemType.Command | MenuItemType.Delete | MenuItemType.Rename, 
        Macro = MenuItemType.Command | MenuItemType.Event | MenuItemType.Delete | MenuItemType.Rename,
        Command = MenuItemType.Event | MenuItemType.Delete | MenuItemType.Rename,
        Event = MenuItemType.Delete | MenuItemType.Rename,
    }

    /// <summary>
    /// Other (512) appears in no MenuGroup, so a group mask never enables an item by that bit.
    /// </summary>
    [Flags]
    public enum MenuItemType
    {
        Delete = 1 << 1,
        Rename = 1 << 2,
        Folder = 1 << 3,
        Macro = 1 << 4,
        Command = 1 << 5,
        Event = 1 << 6,
        Other = 1 << 9

    }

    /// <summary>
    /// Represents the <see cref="Chipmunk.Common.PluginType"/> of a chipmunk plugin.
    /// </summary>
    internal enum PluginType
    {
        None,
        IChipmunkPlugin,
        IAppDomainPlugin
    }

    /// <summary>
    /// Suspend and Hibernate are negative, so they can never equal the non-negative values.
    /// </summary>
    internal enum RestartOption
    {
        LogOff = 0x0,
        PowerOff = 0x8,
        Reboot = 0x2,
        ShutDown = 0x1,
        Suspend = -1,
        Hibernate = -2
    }

    /// <summary>
    /// Explicit values keep each direction fixed if members are reordered.
    /// </summary>
    internal enum Navigation
    {
        Next = 0,
        Previous = 1,
        First = 2,
        Last = 3
    }

    internal enum CloseSplashSource
    {
        Splash,
        Loader,
        ErrorDialog
    }

    internal enum DownloadType
    {
        Plugin,
        File
    }

    public enum EventFilterType
    {
        All,
        ChipmunkEvent,
        PluginEvent,
        None

    }

    [Serializable]
    public enum LEDThemeType
    {
        Red,
        Blue,
        Green,
        Yellow,
        Magenta,
        Custom
    }

    /// <summary>
    /// Represents the current mode of the license status.
    /// </summary>
    /// <remarks>
    /// <list type="table">
    ///		<listheader>
    ///			<term>Member name</term>
    ///			<description>Description</description>
    ///		</listheader>
    ///	   <item>
    ///			<term><see cref="Chipmunk.Common.LicenseMode.None"/></term>
    ///			<description>The license mode has not been determined.</description>
    ///		</item>
    ///	   <item>
    ///			<term><see cref="Chipmunk.Common.LicenseMode.Trial"/></term>
    ///			<description>Chipmunk is in trial mode.</description>
    ///		</item>
    ///	   <item>
    ///			<term><see cref="Chipmunk.Common.LicenseMode.Activated"/></term>
    ///			<description>Chipmunk is activated.</description>
    ///		</item>
    /// </list></remarks>
    internal enum LicenseMode
    {
        /// <summary>
        /// The license mode has not yet been specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// Chipmunk is running in fully functional trial mode.
        /// </summary>
        Trial,
        /// <summary>
        /// Chipmunk has been activated and is fully functional.
        /// </summary>
        Activated
    }
}
