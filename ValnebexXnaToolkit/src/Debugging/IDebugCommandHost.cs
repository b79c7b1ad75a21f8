using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Valnebex.Xna.Toolkit.Debugging
{
    /// <summary>
    /// Message category passed to echo listeners; the comments on EchoWarning and EchoError
    /// describe each one as a separate text color.
    /// </summary>
    public enum DebugCommandMessage
    {
        Standard,
        Error,
        Warning
    }

    /// <summary>
    /// A receiver intended to receive output from a DebugCommandHost.
    /// </summary>
    public interface IDebugEchoListener
    {
        /// <summary>
        /// Recieves output from a DebugCommandHost.
        /// </summary>
        /// <param name="messageType">DebugCommandMessage.  One of Standard, Warning, or Error</param>
        /// <param name="text">text to be echoed.</param>
        void Echo(DebugCommandMessage messageType, string text);
    }

    /// <summary>
    /// A delegate designed to respond to a debug shell commands
    /// </summary>
    /// <param name="host">
    /// the instance of IDebugCommandHost raising the event
    /// </param>
    /// <param name="command">
    /// the command that was typed
    /// </param>
    /// <param name="arguments">
    /// the remaining arguments as an array of strings
    /// </param>
    public delegate void DebugCommandExecute(
           IDebugCommandHost host, string command, IList<String> arguments);

    /// <summary>
    /// A host for executing debug commands in an XNA game
    /// </summary>
    public interface IDebugCommandHost : IDebugEchoListener
    {
        /// <summary>
        /// Registers a command
        /// </summary>
        /// <param name="command">
        /// The name of the command
        /// </param>
        /// <param name="description">
        /// A short description of the command
        /// </param>
        /// <param name="callback">
        /// A method to call when the command is executed.
        /// </param>
        void RegisterCommand(string command,
                    string description,
                    DebugCommandExecute callback);

        /// <summary>
        /// Unregisters a given command
        /// </summary>
        /// <param name="command">The name of the command to unregister</param>
        void UnregisterCommand(string command);

        /// <summary>
        /// Unregisters all commands
        /// </summary>
        void UnregisterAllCommands();

        ///<summary>
        /// Executes a command
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <remarks>
        /// Executes the command specified in the command argument.  If that
        /// commands has been registered, any registered callback method will be
        /// called.  The command can include arguments in the form of 'parameter(value)'.
        /// </remarks>
        void ExecuteCommand(string command);

        //Text output
        /// <summary>
        /// Writes some text to the console, in the standard text color.
        /// </summary>
        /// <param name="text">the text to write</param>
        void Echo(string text);

        /// <summary>
        /// Writes some text to the console, in the "warning" text color.
        /// </summary>
        /// <param name="text">the text to write</param>
        void EchoWarning(string text);

        /// <summary>
        /// Writes some text to the console, in the "error" text color.
        ///
        /// </summary>
        /// <param name="text">the text to write</param>
        void EchoError(string text);

        /// <summary>
        /// Registers an IDebugEchoListener to receive the output that is written with the Echo* methods.
        /// </summary>
        /// <param name="listner">The listener to register</param>
        void RegisterEchoListner(IDebugEchoListener listner);

        /// <summary>
        /// Unregisters an IDebugEchoListener.
        /// </summary>
        /// <param name="listner">The listner to remove</param>
        void UnregisterEchoListner(IDebugEchoListener listner);

        /// <summary>
        /// Removes all IDebugEchoListner from the echo list.
        /// </summary>
        void UnregisterAllEchoListners();
    }
}
