namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Components.CodeGenerationController.Properties;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
    using System;

    /// <summary>
    /// Implements the <see cref="IGenerationResult"/> interface.
    /// <para>The generation result covers all relating results of the relating code generation job.</para>
    /// </summary>
    internal class GenerationResult : IGenerationResult
    {
        /// <summary>
        /// The variable description result.
        /// </summary>
        private readonly VariableDescriptionResult variableDescriptionResult;

        /// <summary>
        /// Gets all generated code files.
        /// </summary>
        /// <value>
        /// The <see cref="ICodeFileCollection"/> containing source and header files.
        /// </value>
        public ICodeFileCollection CodeFiles { get; private set; }

        /// <summary>
        /// Gets the variable description file reference.
        /// </summary>
        /// <value>
        /// The resulting variable description file.
        /// </value>
        public IVariableDescriptionFileDescriptor VariableDescriptionFile
        {
            get
            {
                // Read from the result on every access rather than stored here, so it shows the
                // result's current file.
                return this.variableDescriptionResult.ResultingFile;
            }
        }

        /// <summary>
        /// Gets the meta model about the code generation outcome.
        /// </summary>
        /// <value>
        /// The accessible code symbols.
        /// </value>
        public IVariableDescription AccessibleCodeSymbols
        {
            get
            {
                // Likewise read through on every access from the variable description result.
                return this.variableDescriptionResult.VariableDescription;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenerationResult"/> class.
        /// </summary>
        /// <param name="codeFiles">The code files.</param>
        /// <param name="variableDescriptionResult">The variable description result.</param>
        public GenerationResult(ICodeFileCollection codeFiles, VariableDescriptionResult variableDescriptionResult)
        {
            // Both arguments are required; a null one throws ArgumentNullException naming that
            // parameter.
            if (codeFiles == null)
            {
                throw new ArgumentNullException("codeFiles");
            }

            // Assigned before the second check, but a throw there still aborts construction, so no
            // instance exists without a variable description result.
            this.CodeFiles = codeFiles;
            if (variableDescriptionResult == null)
            {
                throw new ArgumentNullException("variableDescriptionResult");
            }

            this.variableDescriptionResult = variableDescriptionResult;
        }

        /// <summary>
        /// Updates the resulting variable description file.
        /// </summary>
        /// <param name="updateType">The update type.</param>
        /// <returns>The updated content.</returns>
        public string UpdateResultingVariableDescriptionFile(string updateType)
        {
            if (this.variableDescriptionResult == null)
            {
                return string.Empty;
            }

            // Any failure while creating the update is rethrown as
            // CodeGenerationControllerException with the original as inner exception, so callers
            // catch one exception type.
            try
            {
                return this.variableDescriptionResult.CreateAsapMcd2McUpdate(updateType);
            }
            catch (Exception e)
            {
                throw new CodeGenerationControllerException(Resources.GenerationResult_UpdateResultingVariableDescriptionFile_ExportResult, e);
            }
        }
    }
}
