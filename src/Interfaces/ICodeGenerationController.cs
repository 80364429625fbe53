namespace torneTec.Veos.Common.Components
{
    using System;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Collections;

    /// <summary>
    /// The port of the Code Generation Controller: arranges module configurations into code generation jobs.
    /// </summary>
    public interface ICodeGenerationController
    {
        /// <summary>
        /// Gets the module configuration types of the supported definition references.
        /// </summary>
        ILookupTable<string, Type> SupportedCodeGeneratorMetaInfo { get; }

        /// <summary>
        /// Creates a new code generation arranger.
        /// </summary>
        /// <param name="targetPlatform">The target platform.</param>
        /// <returns>A new code generation arranger.</returns>
        ICodeGenerationArranger CreateCodeGenerator(ITargetPlatform targetPlatform);

        /// <summary>
        /// Creates a new code generation arranger, suitable for neutral generation.
        /// </summary>
        /// <returns>A new code generation arranger.</returns>
        ICodeGenerationArranger CreateNeutralCodeGenerator();

        /// <summary>
        /// Gets the supported definition references.
        /// </summary>
        /// <returns>The array of supported definition references</returns>
        string[] GetSupportedDefinitionReferences();

        /// <summary>
        /// Resets the code generators.
        /// </summary>
        void ResetCodeGenerators();
    }
}
