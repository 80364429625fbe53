namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using System;
    using System.Collections.Generic;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;

    /// <summary>
    /// Queries the availability of <see cref="ICodeGenerator"/> plug-ins and instantiates them.
    /// </summary>
    internal interface ICodeGeneratorDetector
    {
        /// <summary>
        /// Checks whether a module configuration has an associated code generator.
        /// </summary>
        /// <param name="definitionReference">Identifies the module configuration instance.</param>
        /// <returns>True in case a code generator can be discovered, otherwise false.</returns>
        bool IsModuleConfigurationSupported(string definitionReference);

        /// <summary>
        /// Returns the supported definition references and their module configuration types.
        /// </summary>
        /// <param name="excludeReferencedModuleConfigurations">
        /// Specifies whether module configurations referenced by other module configurations should be excluded.
        /// </param>
        /// <returns>The definition references and their module configuration types.</returns>
        IEnumerable<KeyValuePair<string, Type>> GetSupportedModuleDefinitions(bool excludeReferencedModuleConfigurations = true);

        /// <summary>
        /// Creates a code generator for a given module definition reference.
        /// </summary>
        /// <param name="moduleDefinitionReference">The module definition reference.</param>
        /// <returns>The code generator or <c>null</c> if none was found.</returns>
        ICodeGenerator CreateCodeGenerator(string moduleDefinitionReference);
    }
}
