/*
 * Groups the handles for one message type, which is identified by its full type name, in a
 * dictionary keyed by handle name. Both Subscribe overloads end in Dictionary.Add, so a second
 * handle with a name already present throws and the first one stays. The delegate overload first
 * wraps the delegate in a new MessageHandle.
 */
using System;
using System.Collections.Generic;
using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus.Pipeline.Modules
{
    /// <summary>
    /// The handles of one message type, keyed by handle name.
    /// </summary>
    public interface IModule
    {
        string ProcessMessageType { get; }

        Dictionary<string, IHandle> ProcessHandles { get; }

        IModule Subscribe(IHandle handle);

        IModule Subscribe(Func<ActionContext, IHandle, MessageHandleResult> func, string handleName);
    }

    public class MessageModule : IModule
    {
        public string ProcessMessageType { get; protected set; }

        public Dictionary<string, IHandle> ProcessHandles { get; protected set; }

        public MessageModule(string msgType)
        {
            ProcessMessageType = msgType;
            ProcessHandles = new Dictionary<string, IHandle>();
        }

        /// <summary>
        /// A Type is reduced to its FullName, so lookups by type and by name string share one key.
        /// </summary>
        public MessageModule(Type msgType)
            : this(msgType.FullName)
        {
        }

        public IModule Subscribe(IHandle handle)
        {
            // Add throws on a duplicate or null name and leaves the dictionary unchanged.
            ProcessHandles.Add(handle.Name, handle);
            return this;
        }

        public IModule Subscribe(Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            // Whatever RegisterHandle returns is what gets stored under handleName.
            return Subscribe(new MessageHandle(handleName).RegisterHandle(func));
        }
    }
}
