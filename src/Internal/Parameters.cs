using System;
using System.Collections.Generic;
using System.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;

namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    /// <summary>
    /// Holds the methods and parameters used for the codegeneration controller to MEF communication.
    /// </summary>
    internal static class Parameters
    {
        #region Constants
        
        /// <summary>
        /// The directory in which the plugins are located (this name is appended to the current components root path).
        /// </summary>
        private const string PluginSubDirectoryName = "Plugins";

        #endregion

        #region Fields

        /// <summary>
        /// Holds lister for code generator references.
        /// </summary>
        private static Func<IEnumerable<KeyValuePair<string, Type>>> referenceLister;

        /// <summary>
        /// Holds lister for additional (not code generator related) references.
        /// </summary>
        private static Func<bool, IEnumerable<KeyValuePair<string, Type>>> additionalReferenceLister;

        /// <summary>
        /// Holds detector for code generator references.
        /// </summary>
        private static Func<string, ICodeGenerator[]> detector;

        /// <summary>
        /// Holds initializer for MEF initialization, currently.
        /// </summary>
        private static Action initializer;

        /// <summary>
        /// Holds reset method for MEF initialization, currently.
        /// </summary>
        private static Action resetMethod;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the plugin directory.
        /// </summary>
        /// <value>The plugin directory.</value>
        public static string PluginDirectory { get; private set; }

        /// <summary>
        /// Gets the reference lister.
        /// </summary>
        /// <value>The reference lister.</value>
        internal static Func<IEnumerable<KeyValuePair<string, Type>>> ReferenceLister
        {
            get
            {
                // A null field falls back to a delegate bound to the MefWrapper singleton, so this
                // getter never returns null; the getters below follow the same rule.
                if (referenceLister == null)
                {
                    return MefWrapper.Default.GetCodeGeneratorsModuleDefinitions;
                }
                else
                {
                    return referenceLister;
                }
            }
        }

        /// <summary>
        /// Gets the additional reference lister.
        /// </summary>
        /// <value>The additional reference lister.</value>
        internal static Func<bool, IEnumerable<KeyValuePair<string, Type>>> AdditionalReferenceLister
        {
            get
            {
                if (additionalReferenceLister == null)
                {
                    return MefWrapper.Default.GetAdditionalModuleConfigurationTypes;
                }
                else
                {
                    return additionalReferenceLister;
                }
            }
        }

        /// <summary>
        /// Gets the detector.
        /// </summary>
        /// <value>The detector.</value>
        internal static Func<string, ICodeGenerator[]> Detector
        {
            get
            {
                if (detector == null)
                {
                    return MefWrapper.Default.FindCodeGenerators;
                }
                else
                {
                    return detector;
                }
            }
        }

        /// <summary>
        /// Gets the initializer.
        /// </summary>
        /// <value>The initializer.</value>
        internal static Action Initializer
        {
            get
            {
                if (initializer == null)
                {
                    return MefWrapper.Default.Initialize;
                }
                else
                {
                    return initializer;
                }
            }
        }

        /// <summary>
        /// Gets the reset method.
        /// </summary>
        /// <value>The reset method.</value>
        internal static Action ResetMethod
        {
            get
            {
                if (resetMethod == null)
                {
                    return MefWrapper.Default.ResetCodeGenerators;
                }
                else
                {
                    return resetMethod;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="Parameters"/> class.
        /// </summary>
        static Parameters()
        {
            // Plugins are looked up in a "Plugins" folder next to the file of this assembly.
            string codeGenComponentLocation = Path.GetDirectoryName(typeof(Parameters).Assembly.Location);
            // PluginDirectory must be assigned before MefWrapper.Default is first touched below,
            // because the MefWrapper constructor reads this property.
            PluginDirectory = Path.Combine(codeGenComponentLocation, PluginSubDirectoryName);
            // All delegates bind to the single MefWrapper instance, so they share one catalog and
            // one set of imported generators.
            initializer = MefWrapper.Default.Initialize;
            referenceLister = MefWrapper.Default.GetCodeGeneratorsModuleDefinitions;
            additionalReferenceLister = MefWrapper.Default.GetAdditionalModuleConfigurationTypes;
            detector = MefWrapper.Default.FindCodeGenerators;
            resetMethod = MefWrapper.Default.ResetCodeGenerators;
        }

        #endregion
    }
}
