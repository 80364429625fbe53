namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Text;
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Components.CodeGenerationController.Properties;
    using torneTec.Veos.Common.Components.VariableDescriptionHandler;
    using torneTec.Veos.Common.Libraries.BuilderCore.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

    /// <summary>
    /// A class representing the (result) variable description of a generated unit.
    /// </summary>
    internal sealed class VariableDescriptionResult
    {
        /// <summary>
        /// Appended to Name to form the exported file name, e.g. Name "Com" gives "Com.a2l" in
        /// WorkingDirectory.
        /// </summary>
        private const string A2lFileExtension = ".a2l";

        private readonly IVariableDescriptionHandler variableDescriptionHandler;
        private readonly List<IAsapMcd2McUpdater> registeredUpdateCallbacks;

        /// <summary>
        /// Stays null until an export succeeds and the file is found. It then caches the result for
        /// later reads.
        /// </summary>
        private IVariableDescriptionFileDescriptor variableDescriptionFile;

        #region Construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionResult"/> class.
        /// </summary>
        /// <param name="variableDescriptionHandler">
        /// The variable description handler responsible for exporting the result variable description.
        /// </param>
        /// <param name="associatedVariableDescription">
        /// The variable description that should be exported by the specified variable description handler.
        /// </param>
        public VariableDescriptionResult(IVariableDescriptionHandler variableDescriptionHandler, IVariableDescription associatedVariableDescription)
        {
            if (variableDescriptionHandler == null)
            {
                throw new ArgumentNullException("variableDescriptionHandler");
            }

            if (associatedVariableDescription == null)
            {
                throw new ArgumentNullException("associatedVariableDescription");
            }

            this.variableDescriptionHandler = variableDescriptionHandler;
            this.VariableDescription = associatedVariableDescription;
            this.registeredUpdateCallbacks = new List<IAsapMcd2McUpdater>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of this variable description result.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the working directory variable description handler uses for saving the exported (A2L) file.
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Gets the variable description file describing the exchanged variables of a BSW module instance.
        /// </summary>
        public IVariableDescriptionFileDescriptor ResultingFile
        {
            get
            {
                // The export runs on first access. A failed export throws from this getter and
                // leaves the field null, so the next access tries again.
                if (this.variableDescriptionFile == null)
                {
                    this.ExportVariableDescription();
                }

                return this.variableDescriptionFile;
            }
        }

        /// <summary>
        /// Gets the variable description associated with this result.
        /// </summary>
        public IVariableDescription VariableDescription { get; private set; }

        /// <summary>
        /// Gets the registered asap2 updates of this variable description result.
        /// </summary>
        internal IAsapMcd2McUpdater[] RegisteredUpdateCallbacks
        {
            get
            {
                // Returns a copy, so callers cannot change the registrations and later Add or
                // Remove calls do not affect an array already handed out.
                return this.registeredUpdateCallbacks.ToArray();
            }
        }
        #endregion

        #region Methods

        #region Public methods

        /// <summary>
        /// Adds a new callback which will be called when a variable section should be inserted into the specified custom user-variables section.
        /// </summary>
        /// <param name="callback">The callback object which will be called once for each custom section type.</param>
        public void AddAsapUpdateCallback(IAsapMcd2McUpdater callback)
        {
            // Null callbacks are ignored. Duplicates are kept: a callback added twice contributes
            // twice to every section.
            if (callback == null)
            {
                return;
            }

            this.registeredUpdateCallbacks.Add(callback);
        }

        /// <summary>
        /// Removes the associated user defined callback.
        /// </summary>
        /// <param name="callback">The callback which should be removed.</param>
        public void RemoveAsapUpdateCallback(IAsapMcd2McUpdater callback)
        {
            if (callback == null)
            {
                return;
            }

            // List.Remove removes only the first occurrence of a duplicated callback.
            this.registeredUpdateCallbacks.Remove(callback);
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Inserts the custom variables into the corresponding custom categories.
        /// </summary>
        /// <param name="updateType">The Asap2 update type (a name of <see cref="CustomVariableSection"/>, case-insensitive).</param>
        /// <returns>The variables as a set of their variable declarations (as A2L grammar).</returns>
        internal string CreateAsapMcd2McUpdate(string updateType)
        {
            // Lists the valid names for the error text only.
            var customUpdateTypes = string.Join(", ", Enum.GetNames(typeof(CustomVariableSection)));

            CustomVariableSection customVariableSectionType;
            // The parse is case-insensitive. Enum.TryParse also accepts numeric strings, and an
            // undefined number reaches the switch default and yields an empty string.
            if (!Enum.TryParse(updateType, true, out customVariableSectionType))
            {
                throw new ArgumentException(string.Format("The value must be one of the following: {0}", customUpdateTypes));
            }

            return this.OnAddCustomVariableSectionCalled(customVariableSectionType);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Exports the variable description into an A2L file in the working directory.
        /// </summary>
        /// <exception cref="CodeGenerationControllerException">
        /// The name is invalid, the export failed or the exported file cannot be found.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "It makes no sense to make it a property, since exporting variables is a time consuming task.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to catch a general exception here, since the VarDescHandler could crash in an unspecified manner.")]
        private void ExportVariableDescription()
        {
            if (this.variableDescriptionHandler == null)
            {
                throw new CodeGenerationControllerException(Resources.VariableDescriptionResult_ExportVariableDescription_VarDescHandlerNull);
            }

            if (string.IsNullOrWhiteSpace(this.WorkingDirectory))
            {
                // The property is overwritten, so later reads see the directory actually used.
                this.WorkingDirectory = Environment.CurrentDirectory;
            }

            if (string.IsNullOrWhiteSpace(this.Name))
            {
                // An invalid name throws before any writer is created and before the variable
                // description is touched.
                throw new CodeGenerationControllerException(string.Format(Resources.VariableDescriptionResult_ExportVariableDescription_InvalidVarDescFileName, this.Name));
            }

            IVariableDescriptionFileDescriptor varDescFile = new VariableDescriptionFileDescriptor(this.Name + A2lFileExtension, this.WorkingDirectory);

            try
            {
                var varDescWriter = this.variableDescriptionHandler.CreateVariableDescriptionWriter(VariableDescriptionType.Asap2, this.VariableDescription.TargetPlatform);
                // While CreateResult runs, the writer calls back here so that registered callbacks
                // can add their custom sections.
                varDescWriter.AddCustomVariableSection += this.OnAddCustomVariableSectionCalled;

                // Moves, not copies, groups and descriptors into the writer. The finally below
                // moves them back, so VariableDescription is refilled even if CreateResult throws.
                this.ImportVariableDescription(varDescWriter);

                try
                {
                    varDescWriter.CreateResult(varDescFile.FullPath);
                }
                finally
                {
                    // cleanup
                    varDescWriter.AddCustomVariableSection -= this.OnAddCustomVariableSectionCalled;
                    // Unsubscribes first, then returns the content to VariableDescription.
                    this.ExportVariableDescription(varDescWriter);
                }
            }
            catch (VariableDescriptionHandlerException ex)
            {
                throw new CodeGenerationControllerException(Resources.VariableDescriptionResult_ExportVariableDescription_VarDescHandlerError, ex);
            }
            catch (Exception ex)
            {
                // Exceptions already of the controller type are rethrown unchanged rather than
                // wrapped twice. The handler's own exception type is caught above.
                if (ex is CodeGenerationControllerException)
                {
                    throw;
                }

                throw new CodeGenerationControllerException(Resources.VariableDescriptionResult_ExportVariableDescription_UnexpectedVarDescExportError, ex);
            }

            // The writer finishing without an exception is not enough. The file must exist before
            // the result is cached.
            if (!varDescFile.Exists)
            {
                throw new CodeGenerationControllerException(string.Format(Resources.VariableDescriptionResult_ExportVariableDescription_FileNotFound, varDescFile.FullPath), new FileNotFoundException(varDescFile.FullPath));
            }

            this.variableDescriptionFile = varDescFile;
        }

        /// <summary>
        /// Imports the specified BSW variable description.
        /// </summary>
        /// <param name="varDescWriter">
        /// The variable description writer which will consume the variable descriptors of the specified BSW variable description.
        /// </param>
        private void ImportVariableDescription(IVariableDescriptionWriter varDescWriter)
        {
            // move the variable descriptors and groups to the variable description writer
            foreach (var group in this.VariableDescription.Groups.ToArray())
            {
                // Iterating a ToArray snapshot allows removing items from the source collection
                // inside the loop. Groups move before individual variables.
                this.VariableDescription.RemoveVariableDescriptorGroup(group);
                varDescWriter.VariableDescriptionTree.AddVariableDescriptorGroup(group);
            }

            foreach (var variableDescriptor in this.VariableDescription.Variables.ToArray())
            {
                this.VariableDescription.RemoveVariableDescriptor(variableDescriptor);
                varDescWriter.VariableDescriptionTree.AddVariableDescriptor(variableDescriptor);
            }
        }

        /// <summary>
        /// Moves the content of the writer back into the associated BSW variable description.
        /// </summary>
        /// <param name="varDescWriter">
        /// The variable description writer which contains the variable descriptors of the specified
        /// variable description.
        /// </param>
        private void ExportVariableDescription(IVariableDescriptionWriter varDescWriter)
        {
            // Same snapshot pattern as the import. Content goes back in the same order: groups
            // first, then variables.
            foreach (var group in varDescWriter.VariableDescriptionTree.Groups.ToArray())
            {
                varDescWriter.VariableDescriptionTree.RemoveVariableDescriptorGroup(group);
                this.VariableDescription.AddVariableDescriptorGroup(group);
            }

            foreach (var variableDescriptor in varDescWriter.VariableDescriptionTree.Variables.ToArray())
            {
                varDescWriter.VariableDescriptionTree.RemoveVariableDescriptor(variableDescriptor);
                this.VariableDescription.AddVariableDescriptor(variableDescriptor);
            }
        }

        /// <summary>
        /// Builds the content of a custom user-defined section of the variable description file (*.a2l)
        /// from the registered callbacks.
        /// </summary>
        /// <param name="customVariableSectionType">The custom variable section type.</param>
        /// <returns>An Asap grammar string describing the supplied information.</returns>
        private string OnAddCustomVariableSectionCalled(CustomVariableSection customVariableSectionType)
        {
            // With no callbacks registered, every section type yields an empty string.
            if (!this.registeredUpdateCallbacks.Any())
            {
                return string.Empty;
            }

            Func<IAsapMcd2McUpdater, string> grammarBuilder;

            switch (customVariableSectionType)
            {
                case CustomVariableSection.UserDefIF_DATA:
                    grammarBuilder = callbackObject => callbackObject.CreateIfDataSection();
                    break;
                case CustomVariableSection.UserDefA2ML:
                    grammarBuilder = callbackObject => callbackObject.CreateA2MlSection();
                    break;
                case CustomVariableSection.UserDefMemorySegment:
                    grammarBuilder = callbackObject => callbackObject.CreateMemorySegments();
                    break;
                default:
                    // Section types not handled above produce an empty section.
                    grammarBuilder = null;
                    break;
            }

            if (grammarBuilder == null)
            {
                return string.Empty;
            }

            // Appends one line per callback, in registration order. For example, callbacks
            // returning "A" and "B" give "A", newline, "B", newline. A null return adds an empty
            // line.
            var builder = new StringBuilder();
            foreach (var current in this.registeredUpdateCallbacks)
            {
                builder.AppendLine(grammarBuilder(current));
            }

            return builder.ToString();
        }
        #endregion
        #endregion
    }
}
