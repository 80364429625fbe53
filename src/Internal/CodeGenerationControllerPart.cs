namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using torneTec.Veos.Common.Components;
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Components.CodeGenerationController.Properties;
    using torneTec.Veos.Common.Libraries.BuilderCore.Collections;
    using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Collections;
    using System;

    /// <summary>
    /// This class is relevant, if you want to integrate the Code Generation Controller into another
    /// component. The plugin implementation has to be set to internal, so that it will not be
    /// exported to the plugin list. All other properties and methods should simple call the equivalent
    /// members of the Code Generation Controller.
    /// </summary>
    internal class CodeGenerationControllerPart : ICodeGenerationController
    {
        /// <summary>
        /// One instance is shared by all neutral arrangers.
        /// </summary>
        private static readonly ITargetPlatform NeutralTargetPlatform = new NeutralTargetPlatform();
        /// <summary>
        /// Static, so every instance and every StartImplementation call overwrites it for all
        /// instances.
        /// </summary>
        private static ICodeGeneratorDetector defaultDetector;
        /// <summary>
        /// Null until StartImplementation or ResetCodeGenerators succeeds. Until then the property
        /// returns null, and GetSupportedDefinitionReferences returns an empty array.
        /// </summary>
        private ILookupTable<string, Type> metaInfo;

        /// <summary>
        /// Gets the supported code generator meta info.
        /// </summary>
        /// <value>The supported code generator meta info.</value>
        public ILookupTable<string, Type> SupportedCodeGeneratorMetaInfo
        {
            get
            {
                return this.metaInfo;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationControllerPart"/> class.
        /// </summary>
        public CodeGenerationControllerPart()
        {
            defaultDetector = PluginRepository.DefaultDetector;
        }

        /// <summary>
        /// Gets the variable description handler.
        /// </summary>
        internal IVariableDescriptionHandler RpVariableDescriptionHandler { get; set; }

        /// <summary>
        /// Creates a new code generation arranger.
        /// </summary>
        /// <param name="targetPlatform">The target platform.</param>
        /// <returns>A new code generation arranger.</returns>
        public ICodeGenerationArranger CreateCodeGenerator(ITargetPlatform targetPlatform)
        {
            try
            {
                // Turns the ArgumentNullException for a null platform into a
                // CodeGenerationControllerException.
                return new CodeGenerationArranger(targetPlatform);
            }
            catch (Exception e)
            {
                throw new CodeGenerationControllerException(e.Message, e);
            }
        }

        /// <summary>
        /// Creates a new code generation arranger, suitable for neutral generation, e.g. for gui displays.
        /// </summary>
        /// <returns>A new code generation arranger.</returns>
        public ICodeGenerationArranger CreateNeutralCodeGenerator()
        {
            try
            {
                return new CodeGenerationArranger(NeutralTargetPlatform);
            }
            catch (Exception e)
            {
                throw new CodeGenerationControllerException(e.Message, e);
            }
        }

        /// <summary>
        /// Gets the supported definition references.
        /// </summary>
        /// <returns>The array of supported definition references</returns>
        public string[] GetSupportedDefinitionReferences()
        {
            if (this.metaInfo != null)
            {
                return this.metaInfo.Keys;
            }

            return new string[0];
        }

        /// <summary>
        /// Resets the code generators. All detected code generators are removed and the plug-in repository
        /// will be reexamined for more code generators.
        /// </summary>
        public void ResetCodeGenerators()
        {
            // A reset method set in Parameters replaces the MEF default.
            var resetCodeGenerators = Parameters.ResetMethod;
            if (resetCodeGenerators == null)
            {
                resetCodeGenerators = MefWrapper.Default.ResetCodeGenerators;
            }

            try
            {
                resetCodeGenerators();
                // Rebuilt only after the reset succeeds. On failure the previous table stays.
                this.metaInfo = new LookupTable<string, Type>(defaultDetector.GetSupportedModuleDefinitions(false));
            }
            catch (Exception e)
            {
                CodeGenerationControllerComponent.HandlePluginInstantiationError(e);
            }
        }

        /// <summary>
        /// Handles the initialization tasks.
        /// </summary>
        internal void StartImplementation()
        {
            // Unlike ResetCodeGenerators, this catches nothing, so a failing reset or detector
            // propagates to the caller.
            defaultDetector = PluginRepository.DefaultDetector;
            var resetCodeGenerators = Parameters.ResetMethod;
            CodeGenerationLogHandler.Instance.Renew();
            if (resetCodeGenerators == null)
            {
                resetCodeGenerators = MefWrapper.Default.ResetCodeGenerators;
            }

            resetCodeGenerators();
            this.metaInfo = new LookupTable<string, Type>(defaultDetector.GetSupportedModuleDefinitions(false));
        }
    }
}
