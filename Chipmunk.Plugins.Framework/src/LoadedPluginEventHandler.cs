namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;

    #endregion


    #region EventHandler

    /// <summary>
    /// Represents the method that will handle the LoadedPlugin events.
    /// </summary>


    [Serializable]
    public delegate void LoadedPluginEventHandler(IPluginAssembly assembly, ILoadedPluginEventArgs e);

    #endregion
}
