// Stand-in for the builder host framework: builder messages, their forwarder and its message contexts.
namespace torneTec.Veos.Common.Libraries.VeosTypes
{
    public enum Severity
    {
        Unspecified,
        Information,
        Warning,
        Error,
        Fatal
    }

    public enum DialogFormat
    {
        Message,
        FormattedDialog,
        UnformattedDialog
    }

    public enum OffSimMessageType
    {
        Message
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Messages
{
    /// <summary>A saved stack of open message contexts.</summary>
    public interface IMessageForwarderContext
    {
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;

    public class BuilderCore
    {
        public static BuilderCore Default { get; } = new BuilderCore();

        public MessageForwarder MessageForwarder { get; } = new MessageForwarder();
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    using System;
    using System.Collections.Generic;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    public class RawBuilderMessage
    {
        private readonly List<string> parameters = new List<string>();

        public RawBuilderMessage(Severity severity)
        {
            this.Severity = severity;
        }

        public Severity Severity { get; private set; }

        public DialogFormat DialogFormat { get; set; }

        public int MainModuleNumber { get; set; }

        public int SubModuleNumber { get; set; }

        public string ModuleName { get; set; }

        public int MessageCode { get; set; }

        public string MessageText { get; internal set; }

        public void AddParameter(string parameter)
        {
            this.parameters.Add(parameter);
        }

        public RawBuilderMessage Submit()
        {
            return BuilderCore.Default.MessageForwarder.Forward(this);
        }

        /// <summary>Submits the message and opens a context under it for the messages that follow.</summary>
        public RawBuilderMessage SubmitWithContext(bool replaceCurrentContext)
        {
            var forwarder = BuilderCore.Default.MessageForwarder;
            forwarder.Forward(this);
            if (replaceCurrentContext)
            {
                forwarder.RemoveContext();
            }

            forwarder.OpenContext(this);
            return this;
        }

        public override string ToString()
        {
            var text = String.Format("{0} {1} {2}-{3}-{4} {5}", this.Severity, this.ModuleName, this.MainModuleNumber,
                this.SubModuleNumber, this.MessageCode, this.GetType().Name);
            return this.parameters.Count == 0 ? text : text + ": " + String.Join(" | ", this.parameters);
        }
    }

    public static class MessageParameter
    {
        public static string EncodeFileInformation(string path)
        {
            return "file:" + path;
        }

        public static string EncodeFolderInformation(string path)
        {
            return "folder:" + path;
        }
    }

    /// <summary>Writes each submitted message to standard output, indented under the open contexts, and keeps it.</summary>
    public class MessageForwarder
    {
        private readonly List<RawBuilderMessage> messages = new List<RawBuilderMessage>();
        private List<RawBuilderMessage> openContexts = new List<RawBuilderMessage>();

        public bool SuppressMessageForwarding { get; set; }

        public IReadOnlyList<RawBuilderMessage> Messages
        {
            get { return this.messages.ToArray(); }
        }

        public IMessageForwarderContext SaveCurrentContext()
        {
            return new SavedContext(this.openContexts.ToArray());
        }

        public void RemoveContext()
        {
            if (this.openContexts.Count > 0)
            {
                this.openContexts.RemoveAt(this.openContexts.Count - 1);
            }
        }

        public void RestoreMessageContext(IMessageForwarderContext context)
        {
            this.openContexts = new List<RawBuilderMessage>(((SavedContext)context).OpenContexts);
        }

        internal RawBuilderMessage Forward(RawBuilderMessage message)
        {
            message.MessageText = message.ToString();
            if (!this.SuppressMessageForwarding)
            {
                Console.WriteLine(new string(' ', 2 * this.openContexts.Count) + message.MessageText);
                this.messages.Add(message);
            }

            return message;
        }

        internal void OpenContext(RawBuilderMessage message)
        {
            this.openContexts.Add(message);
        }

        private sealed class SavedContext : IMessageForwarderContext
        {
            public SavedContext(RawBuilderMessage[] openContexts)
            {
                this.OpenContexts = openContexts;
            }

            public RawBuilderMessage[] OpenContexts { get; private set; }
        }
    }
}

namespace torneTec.Veos.Common.Libraries.VeosCore
{
    using System;
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>Reports messages outside of the builder's message forwarding, on standard error.</summary>
    public static class OffSimMessageForwarder
    {
        public static void Submit(RawBuilderMessage message, OffSimMessageType messageType)
        {
            Console.Error.WriteLine(messageType + ": " + message);
        }
    }
}
