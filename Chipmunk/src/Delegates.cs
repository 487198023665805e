using System;
using System.Windows.Forms;

using Chipmunk.CommandTree;
using Chipmunk.Common;

namespace Chipmunk
{
    /// <summary>
    /// Represents the method that handles the GetCommandTreeInvoked event.
    /// </summary>
    /// <param name="file">The full path to the CommandTree file.</param>
    internal delegate void GetCommandTreeInvoker(string file);

    /// <summary>
    /// Represents the method that handles the ChipmunkException event.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e"><see cref="Chipmunk.ExceptionEventArgs"/>.</param>
    internal delegate void ChipmunkExceptionHandler(object sender, ExceptionEventArgs e);

    /// <summary>
    /// Represents the method that handles the ChangeState event.
    /// </summary>
    /// <param name="sender">The Sender.</param>
    /// <param name="e"><see cref="Chipmunk.ChangeStateEventArgs"/>.</param>
    internal delegate void ChangeStateHandler(object sender, Chipmunk.Common.ChangeStateEventArgs e);

    /// <summary>
    /// Represents the method that logs a LogEntry.
    /// </summary>
    /// <param name="navigation">The navigation direction of the Log when finished.</param>
    /// <returns>A <see cref="Chipmunk.Plugins.Interfaces.ILogEntry"/>.</returns>
    internal delegate Chipmunk.Plugins.Interfaces.ILogEntry LogEntryHandler(Navigation navigation);
        
    /// <summary>
    /// Represents the method that shows a message box.
    /// </summary>
    /// <param name="text">The text of the message.</param>
    /// <param name="caption">The caption of the message box.</param>
    /// <returns>A <see cref="System.Windows.Forms.DialogResult"/>.</returns>
    internal delegate DialogResult MessageBoxInvoker(string text, string caption);

    /// <summary>
    /// The result is untyped, so callers must cast it to the type they expect.
    /// </summary>
    internal delegate object SurrogateInvokerHandler();

    /// <summary>
    /// Represents the method that is used to invoke a command payload, or Macro.
    /// </summary>
    /// <param name="commandPayload">Command <see cref="Payload"/></param>
    /// <param name="eventPayload">Event <see cref="Payload"/></param>
    internal delegate void CommandDelegate(Payload commandPayload, Payload eventPayload);

    /// <summary>
    /// Standard sender/args shape; the args type carries the hot-tracking details.
    /// </summary>
    internal delegate void HotTrackingHandler(object sender, HotTrackingEventArgs e);

    /// <summary>
    /// The target delegate and its arguments travel separately. args must match the delegate's
    /// parameters in order and type.
    /// </summary>
    internal delegate void DynamicInvoker(Delegate method, object[] args);

    /// <summary>
    /// Follows the usual event pattern of sender plus an args type.
    /// </summary>
    internal delegate void PluginHostEventHandler(object sender, PluginHostEventArgs e);

    /// <summary>
    /// Follows the usual event pattern of sender plus an args type.
    /// </summary>
    internal delegate void ScriptingHostEventHandler(object sender, ScriptingHostEventArgs e);

}
