// Stand-in for the builder host framework: the log writers, which write to standard error.
namespace torneTec.Veos.Common.Libraries.BuilderTypes.Output
{
    public enum VerbosityLevel
    {
        Normal,
        Verbose,
        Debug,
        Trace
    }

    public interface ILogWriter
    {
        void WriteLine(string message, VerbosityLevel verbosityLevel);

        void WriteLine(string message);

        void WriteDebugMessage(string message);

        void WriteTraceMessage(string message);

        void WriteVerboseMessage(string message);
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore.Output
{
    using System;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Output;

    public static class LogManager
    {
        /// <summary>Gets a new writer for the code generation log.</summary>
        public static ILogWriter CodeGenerationLog
        {
            get { return new StandardErrorLogWriter("CodeGeneration"); }
        }

        /// <summary>Ends a log writer: it writes nothing more.</summary>
        public static void StopLogger(ILogWriter logWriter)
        {
            var writer = logWriter as StandardErrorLogWriter;
            if (writer != null)
            {
                writer.Stopped = true;
            }
        }

        private sealed class StandardErrorLogWriter : ILogWriter
        {
            private readonly string logName;

            public StandardErrorLogWriter(string logName)
            {
                this.logName = logName;
            }

            public bool Stopped { get; set; }

            public void WriteLine(string message, VerbosityLevel verbosityLevel)
            {
                if (!this.Stopped)
                {
                    Console.Error.WriteLine("[" + this.logName + " " + verbosityLevel + "] " + message);
                }
            }

            public void WriteLine(string message)
            {
                this.WriteLine(message, VerbosityLevel.Normal);
            }

            public void WriteDebugMessage(string message)
            {
                this.WriteLine(message, VerbosityLevel.Debug);
            }

            public void WriteTraceMessage(string message)
            {
                this.WriteLine(message, VerbosityLevel.Trace);
            }

            public void WriteVerboseMessage(string message)
            {
                this.WriteLine(message, VerbosityLevel.Verbose);
            }
        }
    }
}
