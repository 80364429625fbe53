namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using torneTec.CmnEcuConfigBaseServices;
    using torneTec.Veos.Common.Components.CodeGenerationController.Enumerations;
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Components.CodeGenerationController.Messages;
    using torneTec.Veos.Common.Components.CodeGenerationController.Properties;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Topology;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implements the interface <see cref="ICodeGenerationJob"/>
    /// <para>The code generation job covers all tasks to generate a complete code base of a code generator.
    /// The data set that is to be transformed into code can be edited through the given interface of
    /// the code generator.</para>
    /// </summary>
    internal class CodeGenerationJob : ICodeGenerationJob
    {
        /// <summary>
        /// The code generator
        /// </summary>
        private readonly ICodeGenerator codeGenerator;

        /// <summary>
        /// The owner
        /// </summary>
        private readonly ICodeGenerationArranger owner;

        /// <summary>
        /// Partial(full).
        /// </summary>
        /// <value>
        /// The location of generic implementation.
        /// </value>
        public GenericImplementationLocation LocationOfGenericImplementation
        {
            get
            {
                // Read from the owner on every access, so a change to the owner's setting affects
                // the next CheckPreconditions call of an existing job.
                return this.owner.GenericImplementationBehaviorSetting;
            }
        }

        /// <summary>
        /// Update of vpu meta model supported?
        /// </summary>
        /// <value>
        ///   <c>true</c> if [meta model update supported]; otherwise, <c>false</c>.
        /// </value>
        public bool MetaModelUpdateSupported
        {
            get
            {
                // False when the detector returned no generator; UpdateMetaModel relies on this
                // check before it casts.
                return this.codeGenerator != null && this.codeGenerator is IVpuTopologyUpdater;
            }
        }

        /// <summary>
        /// ASAP/MCD2 meta data update feature implementation
        /// </summary>
        /// <value>
        /// The asap MCD2 update.
        /// </value>
        public IAsapMcd2McUpdater AsapMcd2McUpdater
        {
            get
            {
                // Null when the generator does not implement IAsapMcd2McUpdater, so callers must
                // test the result.
                return this.codeGenerator as IAsapMcd2McUpdater;
            }
        }

        /// <summary>
        /// Definition reference of the main module configuration.
        /// </summary>
        /// <value>
        /// The definition reference.
        /// </value>
        public string DefinitionReferenceOfModuleConfiguration { get; private set; }

        /// <summary>
        /// Gets the target platform.
        /// </summary>
        /// <value>
        /// The target platform.
        /// </value>
        internal ITargetPlatform SelectedTargetPlatform { get; private set; }

        /// <summary>
        /// The helper method which creates a new code generation job.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="definitionReference">The definition reference.</param>
        /// <returns>The code generation job.</returns>
        internal static ICodeGenerationJob CreateNew(CodeGenerationArranger owner, string definitionReference)
        {
            // Every failure here, including the null owner and unsupported reference cases below,
            // leaves as a CodeGenerationControllerException that names the definition reference
            // and keeps the original exception as inner exception.
            try
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }

                if (!detector.IsModuleConfigurationSupported(definitionReference))
                {
                    // The message is submitted before throwing so the user still sees the specific
                    // reason once the exception is wrapped into the generic instantiation error.
                    new UnsupportedModuleConfigurationMessage(definitionReference).Submit();
                    throw new ArgumentException(Resources.CodeGenerationJob_CodeGenerationJob_UnsupportedDefinitionReference);
                }

                return new CodeGenerationJob(owner, definitionReference);
            }
            catch (Exception e)
            {
                throw new CodeGenerationControllerException(
                    string.Format(Resources.CodeGenerationJob_CreateNew_CodeGeneratorInstantiationError, definitionReference), e);
            }
        }

        /// <summary>
        /// Called to check the code generator's preconditions.
        /// </summary>
        /// <returns>True if no error occurred.</returns>
        public bool CheckPreconditions()
        {
            // The short-circuit keeps Properties from being read on a null generator, since
            // CreateCodeGenerator may return null.
            bool success = this.codeGenerator != null;
            success = success && this.codeGenerator.Properties.IsComplete;
            if (success)
            {
                // Generic files are copied into the output only for the Partial location; any
                // other setting turns copying off.
                this.codeGenerator.Configuration.CopyGenericFiles = this.LocationOfGenericImplementation
                                                                    == GenericImplementationLocation.Partial;
            }

            // Snapshot taken once so the main, required and optional lookups all see the same set
            // of configurations.
            var moduleConfigurations = this.owner.ModuleConfigurations.ToArray();
            if (success)
            {
                // Order matters: the main configuration is added first, then required ones, then
                // optional ones. A missing main or required configuration stops the sequence;
                // missing optional ones never do.
                success = this.GetMainModuleConfiguration(moduleConfigurations);
            }

            if (success)
            {
                success = this.GetRequiredModuleConfigurations(moduleConfigurations);
            }

            if (success)
            {
                this.GetOptionalModuleConfigurations(moduleConfigurations);
            }

            if (success)
            {
                // The module view is built only after every found configuration has been added to
                // the generator's configuration.
                this.codeGenerator.CreateModuleView();
            }

            return success;
        }

        /// <summary>
        /// Called to receive the artifacts accessibility information as variable descriptor group.
        /// </summary>
        /// <returns>The accessible variables</returns>
        public IVariableDescriptorGroup CreateVariableDescription()
        {
            return this.codeGenerator.GetAccessibleVariables();
        }

        /// <summary>
        /// Called to start the code generation.
        /// </summary>
        /// <param name="outputDirectory">The output directory.</param>
        /// <returns>
        /// The generated code
        /// </returns>
        public ICodeFileCollection GenerateCode(string outputDirectory)
        {
            // Uses the platform captured when the job was created, not the owner's current
            // selection.
            return this.codeGenerator.StartCodeGeneration(this.SelectedTargetPlatform, outputDirectory);
        }

        /// <summary>
        /// Gets the optional module definitions referenced by the main module manager.
        /// </summary>
        /// <returns>
        /// An array of all definition references the code generator can use optionally.
        /// </returns>
        public string[] GetOptionalModuleDefinitions()
        {
            return this.codeGenerator.Properties.OptionalModuleConfigurationDefinitionReferences;
        }

        /// <summary>
        /// Gets the required module definitions referenced by the main module manager.
        /// </summary>
        /// <returns>
        /// An array of all definition references the code generator depends on.
        /// </returns>
        public string[] GetRequiredModuleDefinitions()
        {
            return this.codeGenerator.Properties.RequiredModuleConfigurationDefinitionReferences;
        }

        /// <summary>
        /// Updates the meta model of the code generator.
        /// </summary>
        /// <param name="vpu">The VPU topology.</param>
        public void UpdateMetaModel(IVpuTopology vpu)
        {
            if (this.MetaModelUpdateSupported)
            {
                // The cast cannot fail because MetaModelUpdateSupported has just checked the type;
                // for other generators the call does nothing.
                var topologyUpdater = (IVpuTopologyUpdater)this.codeGenerator;
                topologyUpdater.UpdateVpuTopology(vpu);
            }
        }

        /// <summary>
        /// Called to validate whether CheckPreconditions should be used.
        /// </summary>
        /// <returns>true, if the code generator is ready for Code Generation.</returns>
        public bool Validate()
        {
            return this.codeGenerator.Validate();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CodeGenerationJob"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="definitionReference">The definition reference.</param>
        private CodeGenerationJob(CodeGenerationArranger owner, string definitionReference)
        {
            this.owner = owner;
            // Captured once, so later changes of owner.SelectedPlatform do not reach this job.
            this.SelectedTargetPlatform = owner.SelectedPlatform;
            this.DefinitionReferenceOfModuleConfiguration = definitionReference;
            // By the detector contract this is null when no generator is found; CheckPreconditions
            // then returns false.
            this.codeGenerator = detector.CreateCodeGenerator(definitionReference);
        }

        /// <summary>
        /// Finds the module configuration.
        /// </summary>
        /// <param name="definitionReference">The definition reference.</param>
        /// <param name="moduleConfigurations">The module configurations.</param>
        /// <returns>The module configuration, matching the definition reference.</returns>
        /// <exception cref="CodeGenerationControllerException">Finding exact one matching module configuration failed.</exception>
        private IModule FindModuleConfiguration(string definitionReference, IEnumerable<IModule> moduleConfigurations)
        {
            if (moduleConfigurations != null)
            {
                try
                {
                    // Matching is exact and case-sensitive. SingleOrDefault yields null for no
                    // match and throws for two or more matches; any exception from the search is
                    // reported with the multiple-configurations message.
                    return moduleConfigurations.SingleOrDefault(item =>
                                                                string.Equals(item.DefinitionReference, definitionReference, StringComparison.InvariantCulture));
                }
                catch (Exception)
                {
                    var message =
                        new MulitpleModuleConfigurationsFoundMessage(definitionReference).Submit();
                    throw new CodeGenerationControllerException(message.MessageText);
                }
            }

            // A null collection is treated like "not found".
            return null;
        }

        /// <summary>
        /// Gets the main module configuration.
        /// </summary>
        /// <param name="moduleConfigurations">The module configurations.</param>
        /// <returns>Success of getting main module configuration.</returns>
        private bool GetMainModuleConfiguration(IEnumerable<IModule> moduleConfigurations)
        {
            bool success = true;
            // Looked up by the generator's own main reference, while a failure is reported with
            // the reference the job was created for.
            var mainModuleConfiguration = this.FindModuleConfiguration(
                this.codeGenerator.Properties.ModuleConfigurationDefinitionReference, moduleConfigurations);
            if (mainModuleConfiguration != null)
            {
                this.codeGenerator.Configuration.ModuleConfigurations.Add(mainModuleConfiguration);
            }
            else
            {
                new ModuleConfigurationNotFoundMessage(this.DefinitionReferenceOfModuleConfiguration).Submit();
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Gets the required module configurations.
        /// </summary>
        /// <param name="moduleConfigurations">The module configurations.</param>
        /// <returns>Success of getting required module configurations.</returns>
        private bool GetRequiredModuleConfigurations(IModule[] moduleConfigurations)
        {
            bool success = true;
            // Stops at the first missing required configuration; the ones found before it stay
            // added to the generator's configuration.
            foreach (var referenceOfRequiredModuleConfiguration in this.GetRequiredModuleDefinitions())
            {
                var requiredModuleConfiguration =
                    this.FindModuleConfiguration(referenceOfRequiredModuleConfiguration, moduleConfigurations);
                if (requiredModuleConfiguration != null)
                {
                    this.codeGenerator.Configuration.ModuleConfigurations.Add(requiredModuleConfiguration);
                }
                else
                {
                    new RequiredModuleConfigurationNotFoundMessage(
                        this.DefinitionReferenceOfModuleConfiguration,
                        referenceOfRequiredModuleConfiguration).Submit();
                    success = false;
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Gets the optional module configurations.
        /// </summary>
        /// <param name="moduleConfigurations">The module configurations.</param>
        private void GetOptionalModuleConfigurations(IModule[] moduleConfigurations)
        {
            // A missing optional configuration is skipped without a message, but duplicates still
            // throw through FindModuleConfiguration.
            foreach (var referenceOfOptionalModuleConfiguration in this.GetOptionalModuleDefinitions())
            {
                var optionalModuleConfiguration = this.FindModuleConfiguration(
                    referenceOfOptionalModuleConfiguration, moduleConfigurations);
                if (optionalModuleConfiguration != null)
                {
                    this.codeGenerator.Configuration.ModuleConfigurations.Add(optionalModuleConfiguration);
                }
            }
        }

        /// <summary>
        /// The detector
        /// </summary>
        private static ICodeGeneratorDetector detector = PluginRepository.DefaultDetector;
    }
}
