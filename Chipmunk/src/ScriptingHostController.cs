/*
 * Exposes the Controller object to Lua as Chipmunk.Controller, so scripts can call its public
 * members. Script output and sent payloads pass through the owning host's LuaPrint, CommandSent
 * and EventSent events. The members also forward to the plugin host, EventService, logging and the
 * isolated storage settings. Payloads that reach the host are rebroadcast through PluginEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml;

using NLua;

using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk
{
	internal sealed partial class ScriptingHost
	{
		internal class Controller
		{
			#region Events

			public event PluginHostEventHandler PluginEvent;

			#endregion

			#region Constructors

			internal Controller(ScriptingHost parent)
			{
				this.parent = parent;
			}
			
			#endregion

			#region Event Handlers

			/// <summary>
			/// Called from SetLastPayload while the host holds syncRoot, so handlers run inside
			/// that lock.
			/// </summary>
			internal void OnPluginEvent(IPayload payload)
			{
				if (PluginEvent != null)
				{
					PluginEvent(this, new PluginHostEventArgs(payload));
				}
			}
			
			#endregion

			#region Registered Methods

			#region Scripting Host

			/// <summary>
			/// The arguments become the return values of the event args. With no LuaPrint listener
			/// the output is dropped.
			/// </summary>
			public void Print(params object[] varargs)
			{
				if (parent.LuaPrint != null)
				{
					ScriptingHostEventArgs e = new ScriptingHostEventArgs(varargs);
					parent.LuaPrint(parent, e);
				}
			}

			/// <summary>
			/// CommandSent is raised before dispatch, so a collecting DoString records the payload
			/// even if dispatch throws. A DeviceID of 0 is run locally as a test of a one-payload
			/// command, and any other ID is transmitted to that device.
			/// </summary>
			public void SendCommand(Payload payload)
			{
				if (parent.CommandSent != null)
				{
					parent.CommandSent(parent, new PluginHostEventArgs(payload));
				}
				
				if (IsolatedStorage.Settings.EnableLogging && IsolatedStorage.Settings.LogScriptingHost)
				{
					string description = string.Format("Dispatched Payload via SendCommand(Payload):\r\n{0}", payload);
					LoggingService.AddLogEntry("Scripting Host", description,
					                           LogEntryType.Trace);
				}
				
				if (payload.DeviceID == 0)
				{
					CommandTree.Command command = new CommandTree.Command();
					command.Add(new CommandTree.Payload(payload));
					EventService.GetInstance().TestRun(command);
				}
				else
				{
					parent.pluginHost.Transmit(payload.DeviceID, payload);
				}
				
			}

			/// <summary>
			/// Only Macro and Command nodes are started, asynchronously. Unknown IDs and other node
			/// types are ignored.
			/// </summary>
			public void ExecuteByID(int nodeID)
			{
				Chipmunk.Interfaces.ICommandTreeComponent ctc =
					StateService.CommandTreeProvider.GetCommandTreeItem(nodeID);
				
				if (ctc != null)
				{
					if (ctc.NodeType == NodeType.Macro ||
					    ctc.NodeType == NodeType.Command)
					{
						Chipmunk.Interfaces.ICommandTreeBranch ctb =
							ctc as Chipmunk.Interfaces.ICommandTreeBranch;
						EventService.GetInstance().TestRunAsync(ctb, null);
					}
				}
			}
			
			public void SendEvent(Payload payload)
			{
				if (parent.EventSent != null)
				{
					parent.EventSent(this, new PluginHostEventArgs(payload));
				}
				
				parent.pluginHost.SendInternalEvent(payload);
			}
			
			/// <summary>
			/// Computes the values for today's date.
			/// </summary>
			public void SunriseSunset(out string sunriseTime, out string sunsetTime, out bool daytime)
			{
				DawnDusk dawnDusk = DawnDusk.GetInstance();
				dawnDusk.SunriseSunset(DateTime.Today, out sunriseTime, out sunsetTime, out daytime);
			}
			
			/// <summary>
			/// DateTime.Parse follows the current culture and throws on text it cannot read.
			/// </summary>
			public string SunriseSunset(string date, out string sunsetTime)
			{
				DateTime dateTime = DateTime.Parse(date);
				return SunriseSunset(dateTime, out sunsetTime);
			}
			
			public string SunriseSunset(DateTime date, out string sunsetTime)
			{
				DawnDusk dawnDusk = DawnDusk.GetInstance();
				bool daytime = false;
				string sunrise = string.Empty;
				
				dawnDusk.SunriseSunset(date, out sunrise, out sunsetTime, out daytime);
				return sunrise;
			}
			
			/// <summary>
			/// The Application property names are checked first, then the names of
			/// Environment.SpecialFolder members. For example, "MyDocuments" returns the documents
			/// folder. Enum.IsDefined is case-sensitive, so "mydocuments" returns an empty string,
			/// as does any other unknown name.
			/// </summary>
			public string GetFolderPath(string specialFolder)
			{
				switch (specialFolder)
				{
					case "CommonAppDataPath":
						return System.Windows.Forms.Application.CommonAppDataPath;
					case "ExecutablePath": 
						return System.Windows.Forms.Application.ExecutablePath;
					case "LocalUserAppDataPath": 
						return System.Windows.Forms.Application.LocalUserAppDataPath;
					case "StartupPath": 
						return System.Windows.Forms.Application.StartupPath;
					case "UserAppDataPath": 
						return System.Windows.Forms.Application.UserAppDataPath;
				}
				
				if (Enum.IsDefined(typeof(Environment.SpecialFolder), specialFolder))                                              
				{                               
					Type enumType = typeof(Environment.SpecialFolder);                                                            
					Environment.SpecialFolder special = (Environment.SpecialFolder)Enum.Parse(enumType, specialFolder);                                                              
					return Environment.GetFolderPath(special);
				}
				
				return string.Empty;
			}
			
			public IPayload GetLastPayload()
			{
				return ScriptingHost.lastPayload;
			}
			
			public void AddLogEntry(string caption, string description, LogEntryType logEntryType)
			{
				LoggingService.AddLogEntry(caption, description, logEntryType);
			}
			
			public void ReloadPlugins()
			{
				Loader.GetInstance().ReloadPlugins();
			}
			
			public void ResetToggles()
			{
				EventService.GetInstance().ResetAllToggles();
			}
			
			/// <summary>
			/// Unavailable plugin IDs change nothing. The ID is added when enabling and it is
			/// absent, and removed when disabling and it is present. In every other case the list
			/// is written back unchanged.
			/// </summary>
			public void LogPluginEvents(bool enable, int pluginID)
			{
				if (parent.pluginHost.IsPluginAvailable(pluginID))
				{
					List<int> ids = new List<int>(IsolatedStorage.Settings.LoggablePlugins);
					
					if (ids.Contains(pluginID) == true && enable == false)
					{
						ids.Remove(pluginID);
					}
					else if (ids.Contains(pluginID) == false)
					{
						if (enable)
						{
							ids.Add(pluginID);
						}
					}
					
					IsolatedStorage.Settings.LoggablePlugins = ids.ToArray();
				}
			}
			
			/// <summary>
			/// The assignment expression yields the value just stored, so the new setting is
			/// returned.
			/// </summary>
			public bool ToggleLogging()
			{
				return IsolatedStorage.Settings.EnableLogging =
					! IsolatedStorage.Settings.EnableLogging;
			}
			
			public void EnableLogging(bool enable)
			{
				IsolatedStorage.Settings.EnableLogging = enable;
			}
			
			public bool TogglePluginEvents()
			{
				bool enable = ! PluginHost.EventsEnabled;
				PluginHost.EventsEnabled = enable;
				return enable;
			}
			
			public void EnablePluginEvents(bool enable)
			{
				PluginHost.EventsEnabled = enable;
			}
			
			public void EnableDawnDuskEvents(bool enable)
			{
				IsolatedStorage.Settings.EnableDawnDusk = enable;
			}
			
			public void SaveCommandTree()
			{
				FileIO.SaveCommandTree(false);
			}

			public void ExitChipmunk()
			{
				StateService.MainWindow.Exit(false);
			}
			
			#endregion
			
			#region Reflection

			/// <summary>
			/// Runs through the single-output interface overload, so no payload is set and the
			/// result comes back as formatted text.
			/// </summary>
			public string DoString(string chunk)
			{
				string output = string.Empty;
				((IScriptingHost)parent).DoString(chunk, out output);
				return output;
			}
			
			public string GetXmlCommandTree()
			{
				Chipmunk.Interfaces.ICommandTreeComponent ctc =
					StateService.CommandTreeProvider.CommandTree;
				
				return GetXmlCommandTreeInternal(ctc);
			}
			
			/// <summary>
			/// IDs below 1 give an empty string without a lookup.
			/// </summary>
			public string GetXmlCommandTree(int id)
			{
				if (id < 1)
				{
					return string.Empty;
				}
				
				Chipmunk.Interfaces.ICommandTreeComponent ctc =
					StateService.CommandTreeProvider.GetCommandTreeItem(id);
				
				return GetXmlCommandTreeInternal(ctc);
			}
			
			/// <summary>
			/// The node writes itself as XML. The writer must be flushed before the StringWriter is
			/// read, because XmlWriter buffers its output. Both writers are closed even when ToXml
			/// throws.
			/// </summary>
			private string GetXmlCommandTreeInternal(Chipmunk.Interfaces.ICommandTreeComponent ctc)
			{
				if (ctc == null)
				{
					return string.Empty;
				}
				
				string xml = string.Empty;
				StringWriter strWriter = new StringWriter();
				XmlWriter xmlWriter = XmlWriter.Create(strWriter);
				
				try
				{
					ctc.ToXml(xmlWriter);
					xmlWriter.Flush();
					xml = strWriter.ToString();
				}
				finally
				{
					xmlWriter.Close();
					strWriter.Close();
				}
				return xml;
			}
			                                     
			public string GetJsonCommandTree()
			{
				Chipmunk.Interfaces.ICommandTreeComponent ctc = 
					StateService.CommandTreeProvider.CommandTree;

				return GetJsonCommandTreeInternal(ctc);                                               
			}

			public string GetJsonCommandTree(int id)
			{
				if (id < 1)
				{
					return string.Empty;
				}
				
				Chipmunk.Interfaces.ICommandTreeComponent ctc =
					StateService.CommandTreeProvider.GetCommandTreeItem(id);
				
				return GetJsonCommandTreeInternal(ctc);                        
			}
			
			/// <summary>
			/// A null node gives an empty string. Otherwise the node appends its own JSON to the
			/// builder.
			/// </summary>
			private string GetJsonCommandTreeInternal(Chipmunk.Interfaces.ICommandTreeComponent ctc)
			{
				if (ctc == null)
				{
					return string.Empty;
				}

				StringBuilder jSon = new StringBuilder();
				ctc.ToJson(jSon);
				return jSon.ToString();
			}
			
			public string GetJsonAboutProperties()
			{
				return AboutBox.ToJsonString();
			}
			#endregion

			#endregion

			#region Properties

			public string Version
			{
				get
				{
					return StateService.AssemblyVersion.ToString();
				}
			}
			
			#endregion

			#region Data Members

			private ScriptingHost parent;

			#endregion
		}
	}
}
