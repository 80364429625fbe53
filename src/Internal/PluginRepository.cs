namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Components.CodeGenerationController.Messages;
    using torneTec.Veos.Common.Components.CodeGenerationController.Properties;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;

    /// <summary>
    /// Provides a mechanism for query availability and instantiation of the <see cref="ICodeGenerator"/> plug-ins.
    /// </summary>
    internal class PluginRepository : ICodeGeneratorDetector
    {
        /// <summary>
        /// Lazily created singleton. It is created and read only under Syncroot, so plug-in
        /// initialization runs at most once per process, even when several threads reach
        /// DefaultDetector first.
        /// </summary>
        private static ICodeGeneratorDetector instance = null;
        private static readonly object Syncroot = new object();

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginRepository"/> class.
        /// </summary>
        private PluginRepository()
        {
            // When Parameters.Initializer is set, it replaces the default MefWrapper
            // initialization.
            var initializer = Parameters.Initializer ?? MefWrapper.Default.Initialize;

            try
            {
                initializer();
            }
            catch (Exception ex)
            {
                // This is reported, not rethrown. The constructor still completes, so
                // DefaultDetector returns an instance even after initialization failed.
                CodeGenerationControllerComponent.HandlePluginInstantiationError(ex);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the default instance of the <see cref="PluginRepository"/>.
        /// </summary>
        public static ICodeGeneratorDetector DefaultDetector
        {
            get
            {
                // The null check and the assignment share one lock, so concurrent first callers
                // cannot each build a repository. Every access takes the lock.
                lock (PluginRepository.Syncroot)
                {
                    if (instance == null)
                    {
                        instance = new PluginRepository();
                    }

                    return instance;
                }
            }
        }
        #endregion

        #region Implementation of interface ICodeGeneratorDetector

        /// <summary>
        /// Checks whether a module configuration has an associated BSW code generator.
        /// </summary>
        /// <param name="definitionReference">Identifies the module configuration instance.</param>
        /// <returns>
        /// True in case a BSW code generator can be discovered, otherwise false.
        /// </returns>
        public bool IsModuleConfigurationSupported(string definitionReference)
        {
            // Passing true stops the search at the first complete generator, since only existence
            // matters. Incomplete generators met before it still submit a message.
            return this.GetCodeGeneratorsForDefinitionReference(definitionReference, true).Any();
        }

        /// <summary>
        /// Returns an enumeration of parent module configuration instances and their module configuration names.
        /// Only parent module containers will be returned.
        /// Nested module configurations which are involved in the code generation process of a parent module configuration
        /// will not be considered, since they belong to a parent module configuration and will not become code generation tasks
        /// on their own.
        /// </summary>
        /// <param name="excludeReferencedModuleConfigurations">
        /// Specifies whether module configurations referenced by other module configurations should be excluded.
        /// </param>
        /// <returns>
        /// An enumeration of parent module configuration instances and their module configuration names.
        /// </returns>
        public IEnumerable<KeyValuePair<string, Type>> GetSupportedModuleDefinitions(bool excludeReferencedModuleConfigurations = true)
        {
            var referenceLister = Parameters.ReferenceLister ?? MefWrapper.Default.GetCodeGeneratorsModuleDefinitions;
            var additionalReferenceLister = Parameters.AdditionalReferenceLister ?? MefWrapper.Default.GetAdditionalModuleConfigurationTypes;

            // The HashSet drops exact duplicate pairs from both listers. Pairs with the same key
            // but a different type survive until the GroupBy below.
            var definitionReferences = new HashSet<KeyValuePair<string, Type>>();
            var moduleConfigurations = referenceLister();

            // A null result from a lister counts as empty.
            if (moduleConfigurations != null)
            {
                definitionReferences.UnionWith(moduleConfigurations);
            }

            // The additional lister is consulted only when referenced configurations are included.
            // The parameter defaults to excluding them.
            if (!excludeReferencedModuleConfigurations)
            {
                moduleConfigurations = additionalReferenceLister(true);
                if (moduleConfigurations != null)
                {
                    definitionReferences.UnionWith(moduleConfigurations);
                }
            }

            // Keeps one pair per key, e.g. {("A", T1), ("A", T2)} yields a single "A" entry.
            // HashSet enumeration order decides which type is kept.
            return definitionReferences.GroupBy(pair => pair.Key).Select(grouping => grouping.First());
        }

        /// <summary>
        /// Creates a code generator for a given module definition reference.
        /// </summary>
        /// <param name="moduleDefinitionReference">
        /// The module definition reference type for which a suitable code generator should be created.
        /// </param>
        /// <returns>
        /// An instance of a class that implements the <see cref="ICodeGenerator"/> interface or <c>null</c>
        /// if the code generator was not found.
        /// </returns>
        /// <exception cref="CodeGenerationControllerException">
        /// Multiple plug-ins have been found that match the specified module definition reference.
        /// </exception>
        public ICodeGenerator CreateCodeGenerator(string moduleDefinitionReference)
        {
            // Passing false enumerates all complete generators, so SingleOrDefault can see a
            // second one and throw.
            var codeGenerators = this.GetCodeGeneratorsForDefinitionReference(moduleDefinitionReference, false);

            try
            {
                // The iterator is lazy, so detection and any disfunctional messages run here
                // inside the try. This returns null when no complete generator exists.
                return codeGenerators.SingleOrDefault();
            }
            catch (Exception ex)
            {
                new MultipleCodeGeneratorsDefinedMessage(moduleDefinitionReference).Submit();

                throw new CodeGenerationControllerException(
                    string.Format(Resources.PluginRepository_CreateCodeGenerator_MultipleCodeGeneratorsFound, moduleDefinitionReference), ex);
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Iterator method: nothing runs until it is enumerated. Null generators and generators
        /// without Properties are skipped silently. Incomplete ones are skipped with a message each
        /// time they are met.
        /// </summary>
        private IEnumerable<ICodeGenerator> GetCodeGeneratorsForDefinitionReference(string definitionReference, bool returnAfterFirstGeneratorFound)
        {
            // When Parameters.Detector is set, it replaces the default MefWrapper discovery.
            var detector = Parameters.Detector ?? MefWrapper.Default.FindCodeGenerators;

            foreach (var codeGenerator in detector(definitionReference))
            {
                if (codeGenerator == null || codeGenerator.Properties == null)
                {
                    continue;
                }

                if (codeGenerator.Properties.IsComplete)
                {
                    yield return codeGenerator;

                    if (returnAfterFirstGeneratorFound)
                    {
                        break;
                    }
                }
                else
                {
                    new CodeGeneratorDisfunctionalMessage(definitionReference).Submit();
                }
            }
        }
        #endregion
    }
}
