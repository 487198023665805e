using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Collections.ObjectModel;

using Chipmunk.Common;
using Chipmunk.Plugins;

namespace Chipmunk
{
	/// <summary>
	/// Method invocation helpers
	/// </summary>
	internal class Utilities
	{
		static Utilities()
		{
			// intentionally left blank
		}

		#region "TryParse"

		internal static int TryParse(string input)
		{
			int result;
			// A failed parse leaves result at zero, so null, empty or non-numeric input returns 0,
			// the same as a literal "0".
			int.TryParse(input, out result);
			return result;
		}

		#endregion

		#region "GetNameFromID"

		// globalizable
		internal static void GetNameFromID(int id, out string line1, out string line2)
		{
			// initialize the default values
			line1 = "[Item Not Found]";
			line2 = String.Empty;

			// get the commandTreeItem
			Chipmunk.Interfaces.ICommandTreeComponent item =
				StateService.CommandTreeProvider.GetCommandTreeItem(id);

			// if it was found
			if (item != null)
			{
				// update the outparams
				line1 = item.Name;
				// TreeNode.FullPath joins ancestor node texts with the tree view's PathSeparator,
				// for example "Root\Projector\Power On".
				line2 = ((TreeNode)item.TreeNode).FullPath;
			}
		}

		#endregion

		#region "BeginInvoke"

		/// <summary>
		/// Runs invokeMethod on a thread-pool thread. EndInvoke runs the callback only after
		/// invokeMethod returns, on that same worker thread, so a callback touching controls must
		/// marshal to the UI thread itself. Without a callback, errorMessage is dropped because no
		/// state object is created.
		/// </summary>
		internal static void BeginInvoke(Delegate invokeMethod, object[] invokeArgs, Delegate callbackMethod, object[] callbackArgs, string errorMessage)
		{
			// create an AsyncCallback using the CallbackMethodInvoker
			DynamicInvoker invoker = new DynamicInvoker(Utilities.InvokeDelegate);
			// Stays null when there is no callback, so EndInvoke then reports the raw exception
			// without wrapping.
			object dynamicAsyncState = null;

			// if a callbackMethod was specified
			if (callbackMethod != null)
			{
				// create a DynamicAsyncState
				dynamicAsyncState = new DynamicAsyncState(callbackMethod, callbackArgs, errorMessage);
			}

			// asynchronously execute the method
			invoker.BeginInvoke(invokeMethod, invokeArgs,
				new AsyncCallback(Utilities.EndInvoke), dynamicAsyncState);
		}

		internal static void BeginInvoke(Delegate invokeMethod, object[] invokeArgs, Delegate callbackMethod, object[] callbackArgs)
		{
			Utilities.BeginInvoke(invokeMethod, invokeArgs,
				callbackMethod, callbackArgs, null);
		}

		internal static void BeginInvoke(Delegate method, object[] args)
		{
			Utilities.BeginInvoke(method, args, null, null);
		}

		internal static void InvokeDelegate(Delegate d, object[] args)
		{
			d.DynamicInvoke(args);
		}

		/// <summary>
		/// Runs on the worker thread once invokeMethod has finished. The callback runs before
		/// invoker.EndInvoke, so it runs even when invokeMethod threw, and that exception is
		/// reported only afterwards.
		/// </summary>
		private static void EndInvoke(IAsyncResult result)
		{
			DynamicAsyncState dynamicAsyncState =
				result.AsyncState as DynamicAsyncState;

			// initialize the errorMessage
			string errorMessage = null;

			// if a DynamicAsyncState was provided
			if (dynamicAsyncState != null)
			{
				// get the callbackMethod
				Delegate callbackMethod = dynamicAsyncState.Delegate;

				// if a callbackMethod was specified
				if (callbackMethod != null)
				{
					// invoke the callback method
					object[] callbackArgs = dynamicAsyncState.Args;
					// An exception thrown here goes to the global handler, and the pending
					// EndInvoke below still runs.
					try
					{
						callbackMethod.DynamicInvoke(callbackArgs);
					}
					catch (Exception callbackException)
					{
						GlobalErrorHandler.OnChipmunkException(null,
							new ExceptionEventArgs(callbackException));
					}
				}

				// extract the error message if one was specified
				errorMessage = dynamicAsyncState.ErrorMessage;
			}

			// acquire the AsyncDelegate from the IAsyncResult
			AsyncResult asyncResult = (AsyncResult)result;
			// This cast holds only while DynamicInvoker is the delegate passed to BeginInvoke
			// above.
			DynamicInvoker invoker = (DynamicInvoker)asyncResult.AsyncDelegate;

			// ever so often this throws an exception saying it's already been called
			// if a debugger is attached on the invoking thread, this is never
			// raised, but for the sake of safety, we call it after checking
			// the AsyncResult's EndInvokeCalled property
			try
			{
				if (!asyncResult.EndInvokeCalled)
				{
					// complete the asynchronous invocation
					invoker.EndInvoke(result);
				}
			}
			catch (Exception ex)
			{
				ExceptionEventArgs args = null;

				// is there an error message?
				if (errorMessage != null)
				{
					// create a new ApplicationException with the specified exception as
					// an inner and the specified errorMessage
					ApplicationException applicationException =
						new ApplicationException(errorMessage, ex);

					// create a new ExceptionEventArgs with the errorMessage as an inner exceptin
					args = new ExceptionEventArgs(applicationException);
				}
				else
				{
					// create a new ExceptionEventArgs with the exception
					args = new ExceptionEventArgs(ex);
				}

				// Errors go to the global handler because there is no caller left on this thread
				// to rethrow to.
				GlobalErrorHandler.OnChipmunkException(null, args);
			}
		}

		#endregion

		#region "CopyDirectory"

		/// <summary>
		/// Copies all the files in a specified directory to a destination directory
		/// </summary>
		/// <param name="srcPath">Path to the directory with the files to copy</param>
		/// <param name="destPath">Destination directory to copy the files to</param>
		/// <param name="recursive">Indicates whether to perform the operation recursively</param>
		public static void CopyDirectory(DirectoryInfo srcPath,
			DirectoryInfo destPath, bool recursive)
		{
			// if the directory doesn't exist, create it
			if (!destPath.Exists)
			{
				destPath.Create();
			}

			// copy files in current directory
			foreach (FileInfo fi in srcPath.GetFiles())
			{
				// Overwrites existing files of the same name in the destination. Files already
				// there but missing from the source are left alone.
				fi.CopyTo(Path.Combine(destPath.FullName, fi.Name), true);
			}

			// if we are doing a recursive operation
			if (recursive)
			{
				// call this function recursively in all subdirectories
				foreach (DirectoryInfo di in srcPath.GetDirectories())
				{
					// Each child destination is built from the parent path, so the folder layout
					// is kept. Create() makes missing folders at each level.
					CopyDirectory(di, new DirectoryInfo(Path.Combine(
						destPath.FullName, di.Name)), recursive);
				}
			}
		}

		#endregion

		#region "InvokeSafeMessageBox"

		// globalizable
		public static DialogResult InvokeMessageBox(string text, string caption)
		{
			// display a messageBox
			if (StateService.MainWindow.InvokeRequired)
			{
				// When called from a worker thread, this re-enters the method on the UI thread
				// through Control.Invoke and blocks until the box is closed.
				MessageBoxInvoker invoker = new MessageBoxInvoker(InvokeMessageBox);
				return (DialogResult)StateService.MainWindow.Invoke(invoker, new object[] { text, caption });
			}

			return MessageBox.Show(StateService.MainWindow, text, caption);
		}

		internal static void InvokeMessageBoxCallback(IAsyncResult r)
		{
			AsyncResult asyncResult = (AsyncResult)r;
			MessageBoxInvoker asyncInvoker = (MessageBoxInvoker)asyncResult.AsyncDelegate;

			// ever so often this throws an exception saying it's already been called
			// call this within a try block
			try
			{
				// Guards against a second EndInvoke on the same result, which throws.
				if (!asyncResult.EndInvokeCalled)
				{
					asyncInvoker.EndInvoke(r);
				}
			}
			catch (Exception ex)
			{
				GlobalErrorHandler.OnChipmunkException(null,
					new ExceptionEventArgs(ex));
			}
		}

		#endregion

		#region "PrintInnerExceptionMessages"

		// Recursively append inner exception messages to a string builder.
		// To print the messages, execute the sb.ToString() method.
		internal static void PrintInnerExceptionMessages(StringBuilder sb,
			Exception ex, string separator)
		{
			// Top-level message first, then each inner one. For example "A" wrapping "B" with
			// separator " -> " gives "A -> B". No separator is added after the last message.
			sb.Append(ex.Message);

			if (ex.InnerException != null)
			{
				sb.Append(separator);
				PrintInnerExceptionMessages(sb, ex.InnerException, separator);
			}
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Null and empty input both return an empty string. The cases shared by all three
		/// languages come first, and the default branch adds the per-language extras.
		/// </summary>
		private static string EscapeString(string input, Language language)
		{
			//If input string is empty or count is zero, return string
			if (!string.IsNullOrEmpty(input))
			{
				//Iterate through every character in the string
				StringBuilder temp = new StringBuilder();
				foreach (char c in input)
				{
					//Escape the character as necessary
					switch (c)
					{
						case '\b':
							temp.Append("\\b");
							break;

						case '\f':
							temp.Append("\\f");
							break;

						case '\n':
							temp.Append("\\n");
							break;

						case '\r':
							temp.Append("\\r");
							break;

						case '\t':
							temp.Append("\\t");
							break;

						case '\\':
							temp.Append("\\\\");
							break;

						case '\"':
							temp.Append("\\\"");
							break;

						default:
							if (language == Language.Json)
							{
								//Escape any control character as necessary
								if (c < ' ')
								{
									temp.AppendFormat("\\u{0:X4}", (byte)c);
								}
								else if (c == '/')
								{
									temp.Append("\\/");
								}
								else
								{
									temp.Append(c);
								}
							}
							else
							{
								// These escapes apply to C# and Lua only. JSON has no \a, \v or \'
								// escape.
								if (c == '\a')
								{
									temp.Append("\\a");
								}
								else if (c == '\'')
								{
									temp.Append(@"\'");
								}
								else if (c == '\v')
								{
									temp.Append(@"\v");
								}
								else
								{
									temp.Append(c);
								}
							}
							break;
					}
				}

				//Return the escaped string
				return temp.ToString();
			}

			//Return an empty string
			return string.Empty;
		}

		//Lua handles escaping through <lua/[=*[escaped_string]=*]lua/>, minimal characters should use <lua/"escaped_string"lua/>
		internal static string EscapeLuaString(string input)
		{
			// Wraps the escaped text in double quotes, giving a quoted Lua string literal.
			return String.Format("{0}{1}{0}", '"', EscapeString(input, Language.Lua));
		}

		//Note: There is no actual C# function that handles escaping. This acts as an extension to the ToString method.
		internal static string EscapeCSharpString(string input)
		{
			return EscapeString(input, Language.CSharp);
		}

		//Note: There is no actual json function that handles escaping. This acts as an extension to the ToString method.
		internal static string EscapeJsonString(string input)
		{
			return EscapeString(input, Language.Json);
		}

		internal static string QuoteLuaString(string input)
		{
			int result = -1;
			// Finds the longest "]" followed by "=" signs in the input, so the chosen long-bracket
			// level never appears inside it.
			foreach (Match m in Regex.Matches(input, "]=*"))
			{
				// A match of "]==" has length 3 and counts as level 2. With no match, result stays
				// -1, which gives level 0.
				result = Math.Max(result, m.Length - 1);
			}
			// One more '=' than the longest run found. For example, input holding "]=]" gives
			// "==", producing [==[ ... ]==].
			string escapeChars = new string('=', result + 1);
			// The newline after the opening bracket is one Lua skips, so the content starts on the
			// next line exactly as given.
			return String.Format("[{0}[\r\n{1}]{0}]", escapeChars, input);
		}

		#endregion

		#region IPayload

		/// <summary>
		/// Copies a plugin payload into a new Payload object. Null variables are skipped, and a
		/// null Name or Value leaves the Variable's default in place.
		/// </summary>
		internal static Payload ValidateIPayload(Chipmunk.Plugins.Interfaces.IPayload payload)
		{
			// instantiate a new payload
			Payload tempPayload = new Payload();

			// validate the deviceID
			tempPayload.DeviceID = payload.DeviceID;

			// validate the eventString
			tempPayload.EventString = payload.EventString;

			// iterate through each variable
			foreach (Chipmunk.Plugins.Interfaces.IVariable variable in payload.Variables)
			{
				// Null entries are dropped, so the copy can hold fewer variables than the source.
				if (variable != null)
				{
					// create a new variable
					Variable tempVariable = new Variable();

					// set its Name if it's not null
					if (variable.Name != null)
					{
						tempVariable.Name = variable.Name;
					}

					// set its Value if it's not null
					if (variable.Value != null)
					{
						tempVariable.Value = variable.Value;
					}

					// add it to the temp payload
					tempPayload.Variables.Add(tempVariable);
				}
			}

			return tempPayload;
		}

		#endregion

	}

	/// <summary>
	/// Strongly-typed collection of files to download
	/// </summary>
	internal class DownloadFileCollection : Collection<DownloadFile>
	{
		private PluginType pluginType;

		internal DownloadFileCollection()
		{
		}

		internal DownloadFileCollection(PluginType pluginType)
		{
			this.pluginType = pluginType;
		}

		internal PluginType PluginType
		{
			get
			{
				return pluginType;
			}
			set
			{
				pluginType = value;
			}
		}
	}

	/// <summary>
	/// Wrapper to package a file Url with the destination file path on the local machine.
	/// </summary>
	internal class DownloadFile
	{
		private string url = String.Empty;
		private string filePath = String.Empty;
		private DownloadType type;

		internal DownloadFile()
		{
		}

		internal DownloadFile(string url, string filePath, DownloadType type)
		{
			this.url = url;
			this.filePath = filePath;
			this.type = type;
		}

		internal string Url
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}

		internal string FilePath
		{
			get
			{
				return filePath;
			}
			set
			{
				filePath = value;
			}
		}

		internal DownloadType DownloadType
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
	}
}
