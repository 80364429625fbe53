namespace torneTec.Veos.Common.Components
{
    using torneTec.Veos.Common.Components.CodeGenerationController.Enumerations;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Topology;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

    /// <summary>
    /// Covers all tasks to generate the code of one code generator.
    /// </summary>
    public interface ICodeGenerationJob
    {
        /// <summary>
        /// Gets the location of the generic implementation.
        /// </summary>
        GenericImplementationLocation LocationOfGenericImplementation { get; }

        /// <summary>
        /// Gets a value indicating whether the code generator takes a VPU topology.
        /// </summary>
        bool MetaModelUpdateSupported { get; }

        /// <summary>
        /// Gets the ASAP/MCD2 meta data update feature of the code generator.
        /// </summary>
        IAsapMcd2McUpdater AsapMcd2McUpdater { get; }

        /// <summary>
        /// Gets the definition reference of the main module configuration.
        /// </summary>
        string DefinitionReferenceOfModuleConfiguration { get; }

        /// <summary>
        /// Checks the code generator's preconditions.
        /// </summary>
        /// <returns>True if no error occurred.</returns>
        bool CheckPreconditions();

        /// <summary>
        /// Gets the accessible variables of the generated code.
        /// </summary>
        /// <returns>The accessible variables</returns>
        IVariableDescriptorGroup CreateVariableDescription();

        /// <summary>
        /// Generates the code.
        /// </summary>
        /// <param name="outputDirectory">The output directory.</param>
        /// <returns>The generated code</returns>
        ICodeFileCollection GenerateCode(string outputDirectory);

        /// <summary>
        /// Gets the definition references the code generator can use optionally.
        /// </summary>
        /// <returns>The optional definition references.</returns>
        string[] GetOptionalModuleDefinitions();

        /// <summary>
        /// Gets the definition references the code generator depends on.
        /// </summary>
        /// <returns>The required definition references.</returns>
        string[] GetRequiredModuleDefinitions();

        /// <summary>
        /// Updates the meta model of the code generator.
        /// </summary>
        /// <param name="vpu">The VPU topology.</param>
        void UpdateMetaModel(IVpuTopology vpu);

        /// <summary>
        /// Validates the module configurations of the code generator.
        /// </summary>
        /// <returns>true, if the code generator is ready for Code Generation.</returns>
        bool Validate();
    }
}
