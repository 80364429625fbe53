namespace torneTec.Veos.Common.Components
{
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

    /// <summary>
    /// Covers the results of one code generation job.
    /// </summary>
    public interface IGenerationResult
    {
        /// <summary>
        /// Gets all generated code files.
        /// </summary>
        ICodeFileCollection CodeFiles { get; }

        /// <summary>
        /// Gets the variable description file; it is exported when first asked for.
        /// </summary>
        IVariableDescriptionFileDescriptor VariableDescriptionFile { get; }

        /// <summary>
        /// Gets the meta model about the code generation outcome.
        /// </summary>
        IVariableDescription AccessibleCodeSymbols { get; }

        /// <summary>
        /// Creates the content of a custom section of the variable description file.
        /// </summary>
        /// <param name="updateType">The update type.</param>
        /// <returns>The updated content.</returns>
        string UpdateResultingVariableDescriptionFile(string updateType);
    }
}
