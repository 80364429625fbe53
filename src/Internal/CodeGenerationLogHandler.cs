/*
 * Routes log output to the code generation log obtained from LogManager, through one shared
 * instance that is created lazily under a lock. Each write method first calls Initialize, which
 * fetches a writer only when none is held, and then forwards the message to it. Renew and Dispose
 * stop the held writer through LogManager.StopLogger and clear the field. After Dispose, the next
 * write fetches a writer again. Renew fetches a fresh writer straight away.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Output;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Output;
    using System;

    /// <summary>
    /// Handles the future calls of the static LogManager class.
    /// </summary>
    internal class CodeGenerationLogHandler : ILogWriter, IDisposable
    {
        /// <summary>
        /// Set on the first read of Instance; every later read returns this same object.
        /// </summary>
        private static CodeGenerationLogHandler logHandlerInstance = null;
        private static readonly object Syncroot = new object();
        private ILogWriter adaptedLogWriter;

        /// <summary>
        /// Gets the CodeGenerationLogHandler-Singleton-Instance.
        /// </summary>
        public static CodeGenerationLogHandler Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // callers cannot create two instances.
                lock (Syncroot)
                {
                    if (logHandlerInstance == null)
                    {
                        logHandlerInstance = new CodeGenerationLogHandler();
                    }

                    return logHandlerInstance;
                }
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain the handler; the adapted writer stays
        /// null until the first write or Renew.
        /// </summary>
        private CodeGenerationLogHandler()
        {
        }

        /// <summary>
        /// Renews this instance.
        /// </summary>
        public void Renew()
        {
            // Shutdown must run first: it clears the field, otherwise Initialize would return
            // early and keep the old writer.
            this.Shutdown();
            this.Initialize();
        }

        /// <summary>
        /// <see cref="ILogWriter.WriteLine(string, VerbosityLevel)"/>.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="verbosityLevel">The verbosity level.</param>
        public void WriteLine(string message, VerbosityLevel verbosityLevel)
        {
            // Fetches the writer if none is held, so writes work even before any Renew call.
            this.Initialize();
            this.adaptedLogWriter.WriteLine(message, verbosityLevel);
        }

        /// <summary>
        /// <see cref="ILogWriter.WriteLine(string)"/>.
        /// </summary>
        /// <param name="message">The message.</param>
        public void WriteLine(string message)
        {
            this.Initialize();
            this.adaptedLogWriter.WriteLine(message);
        }

        /// <summary>
        ///  <see cref="ILogWriter.WriteDebugMessage(string)"/>.
        /// </summary>
        /// <param name="message">The message.</param>
        public void WriteDebugMessage(string message)
        {
            this.Initialize();
            this.adaptedLogWriter.WriteDebugMessage(message);
        }

        /// <summary>
        /// <see cref="ILogWriter.WriteTraceMessage(string)"/>.
        /// </summary>
        /// <param name="message">The message.</param>
        public void WriteTraceMessage(string message)
        {
            this.Initialize();
            this.adaptedLogWriter.WriteTraceMessage(message);
        }

        /// <summary>
        /// <see cref="ILogWriter.WriteVerboseMessage(string)"/>.
        /// </summary>
        /// <param name="message">The message.</param>
        public void WriteVerboseMessage(string message)
        {
            this.Initialize();
            this.adaptedLogWriter.WriteVerboseMessage(message);
        }

        /// <summary>
        /// <see cref="IDisposable.Dispose()"/>
        /// </summary>
        public void Dispose()
        {
            if (this.adaptedLogWriter != null)
            {
                this.Shutdown();
            }
        }

        private void Shutdown()
        {
            if (this.adaptedLogWriter != null)
            {
                LogManager.StopLogger(this.adaptedLogWriter);
            }

            // The field is cleared so that the next Initialize fetches a new writer instead of
            // reusing the stopped one.
            this.adaptedLogWriter = null;
        }

        private void Initialize()
        {
            // A held writer is kept, so LogManager.CodeGenerationLog is read only once per
            // shutdown cycle.
            if (this.adaptedLogWriter != null)
            {
                return;
            }

            this.adaptedLogWriter = LogManager.CodeGenerationLog;
        }
    }
}
