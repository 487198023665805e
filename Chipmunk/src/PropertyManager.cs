using System.Collections.Generic;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk
{
  public class PropertyManager
  {
    private Dictionary<int, IPlugin> iPlugins;
    private IProperties properties;
    private static PropertyManager instance;
    private static readonly object syncRoot = new object();
    
    public static PropertyManager GetInstance()
    {
      // The second check under the lock stops two threads from both creating an instance.
      if (instance == null)
        lock (syncRoot)
          if (instance == null)
            instance = new PropertyManager();
      return instance;
    }

    private PropertyManager()
    {
      iPlugins = new Dictionary<int, IPlugin>();
      // Used until LoadProperties swaps in the persisted set.
      properties = PropertyService.GetInstance();
    }

    internal void LoadProperties()
    {
      // Falls back to an empty PluginProperties when nothing is stored under this key.
      properties = (IProperties) StateService.Properties.GetProperty("PropertyManager", new PluginProperties());
    }

    /// <summary>
    /// Registers a plugin by its device id.
    /// </summary>
    public void RegisterPlugin(IPlugin plugin)
    {
      // A second plugin with a DeviceID already registered is left out, so the plugins after it
      // still load.
      if (!iPlugins.ContainsKey(plugin.DeviceID))
      {
        iPlugins.Add(plugin.DeviceID, plugin);
      }
    }

    /// <summary>
    /// Unregisters a plugin.
    /// </summary>
    public void UnregisterPlugin(IPlugin plugin)
    {
      // Removing an unknown DeviceID does nothing.
      iPlugins.Remove(plugin.DeviceID);
    }

    /// <summary>
    /// Removes all registered plugins.
    /// </summary>
    public void Clear()
    {
      iPlugins.Clear();
    }

    /// <summary>
    /// Gets the persisted properties of a plugin.
    /// </summary>
    public IProperties GetPluginProperties(IPlugin plugin)
    {
      // Looked up by section, then by plugin name. A stored value that is not PluginProperties
      // fails the cast.
      PluginProperties section = (PluginProperties)properties.GetProperty(plugin.Section, new PluginProperties());
      PluginProperties result = (PluginProperties)section.GetProperty(plugin.Name, new PluginProperties());
      return result;
    }

    internal List<string> GetPluginSections()
    {
      List<string> l = new List<string>();
      foreach (int i in iPlugins.Keys)
      {
        IPlugin iPlugin = iPlugins[i];
        if (!l.Contains(iPlugin.Section))
        {
          l.Add(iPlugin.Section);
        }
      }
      l.Sort();
      return l;
    }

    internal List<IPlugin> GetSectionPlugins(string Section)
    {
      List<IPlugin> l = new List<IPlugin>();
      foreach (int i in iPlugins.Keys)
      {
        IPlugin iPlugin = iPlugins[i];
        // Case-sensitive match. Order follows dictionary enumeration.
        if (iPlugin.Section == Section)
        {
          l.Add(iPlugin);
        }
      }
      return l;
    }
  }
}
