/*
 * Loads code generator plugins from a directory with MEF and answers lookups about them, through
 * one lazily created shared instance. Initialize reads the plugin directory from Parameters, falls
 * back to the current directory when it is missing, builds a DirectoryCatalog and then calls
 * Refresh, which composes this object so that the CodeGenerators import is filled. The lookup
 * methods read each import's metadata and turn module configuration types into definition
 * reference strings taken from DefinitionRefAttribute. Refresh calls Initialize when needed, and
 * Initialize sets Initialized before it calls Refresh, so the two methods do not call each other
 * in a loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using torneTec.CmnEcuConfigBaseServices;
using torneTec.Veos.Common.Components.CodeGenerationController.Messages;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.CodeGenerationBase.MetaData;

namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    using System.ComponentModel.Composition;

    /// <summary>
    /// Wrapper for all MEF calls.
    /// </summary>
    internal class MefWrapper
    {
        #region Fields

        /// <summary>
        /// Instance of singleton
        /// </summary>
        private static MefWrapper instance = null;

        /// <summary>
        /// Synchronize object
        /// </summary>
        private static readonly object Syncroot = new object();

        /// <summary>
        /// The MEF catalog.
        /// </summary>
        private ComposablePartCatalog catalog; 
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the default.
        /// </summary>
        /// <value>The default.</value>
        public static MefWrapper Default
        {
            get
            {
                // The lock makes sure that concurrent first callers create only one instance;
                // later callers take the lock only to find the instance already set.
                lock (Syncroot)
                {
                    if (instance == null)
                    {
                        instance = new MefWrapper();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="MefWrapper"/> is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if initialized; otherwise, <c>false</c>.
        /// </value>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Gets or sets the plugin directory.
        /// </summary>
        /// <value>The plugin directory.</value>
        internal string PluginDirectory { get; set; }

        /// <summary>
        /// Contains the imported code generators.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        private Lazy<ICodeGenerator, ICodeGenerationMetadata>[] CodeGenerators { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="MefWrapper"/> class from being created.
        /// </summary>
        private MefWrapper()
        {
            // The directory is captured here, but Initialize reads it again, so the value in use
            // is the one current when Initialize runs.
            this.PluginDirectory = Parameters.PluginDirectory;
            this.Initialized = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Further calls do nothing once the catalog exists; to rescan the directory use
            // Refresh through ResetCodeGenerators instead.
            if (this.Initialized) return;

            this.PluginDirectory = Parameters.PluginDirectory;

            if (!Directory.Exists(this.PluginDirectory))
            {
                var pDir = this.PluginDirectory;
                // A relative path is made absolute only for the message text; for example
                // "Plugins" with current directory C:\work is reported as C:\work\Plugins.
                if (!Path.IsPathRooted(pDir))
                {
                    pDir = Path.Combine(Environment.CurrentDirectory, pDir);
                }

                new PluginDirectoryNotFoundMessage(pDir).Submit();
                // Falls back to the current directory so the catalog can still be built and
                // composition still runs, possibly with no generators.
                this.PluginDirectory = Environment.CurrentDirectory;
            }

            // Initialize catalog and exports
            this.catalog = new DirectoryCatalog(this.PluginDirectory);

            // Set it to initialized
            this.Initialized = true;

            // Refresh the exports
            this.Refresh();
        }

        /// <summary>
        /// Finds the code generators.
        /// </summary>
        /// <param name="definitionReference">The definition reference.</param>
        /// <returns></returns>
        internal ICodeGenerator[] FindCodeGenerators(string definitionReference)
        {
            // Collects instances of every import whose main module definition reference equals the
            // argument exactly; the result is an empty array when nothing was imported or nothing
            // matches.
            var importedGenerators = new List<ICodeGenerator>();

            if (this.CodeGenerators != null)
            {
                // Null containers are skipped here, and CompareMetaData returns false for null
                // metadata, so only imports with usable metadata are instantiated.
                foreach (var codeGeneratorContainer in this.CodeGenerators.Where(codeGeneratorContainer => codeGeneratorContainer != null && this.CompareMetaData(codeGeneratorContainer.Metadata, definitionReference)))
                {
                    try
                    {
                        // Reading Value creates the generator on first access, so a failing
                        // generator constructor throws here rather than during composition.
                        importedGenerators.Add(codeGeneratorContainer.Value);
                    }
                    catch (Exception ex)
                    {
                        // The module name for the error falls back to the requested definition
                        // reference when the metadata or its BasicSoftwareName is null.
                        var moduleName = definitionReference;
                        if (codeGeneratorContainer.Metadata != null)
                        {
                            moduleName = codeGeneratorContainer.Metadata.BasicSoftwareName ?? definitionReference;
                        }
                       
                        // The failure is logged and reported, and the loop goes on, so one broken
                        // generator does not hide the others.
                        CodeGenerationLogHandler.Instance.WriteLine("Error during instantiation of code generator for module " + moduleName);
                        CodeGenerationLogHandler.Instance.WriteDebugMessage(ex.ToString());

                        new CodeGeneratorInstantiationErrorMessage(moduleName).Submit();
                    }
                }
            }

            return importedGenerators.ToArray();
        }

        /// <summary>
        /// Gets a list of the codegenerators module definition references currently imported
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<KeyValuePair<string, Type>> GetCodeGeneratorsModuleDefinitions()
        {
            // This is an iterator, so the body runs only when the caller enumerates and reads
            // CodeGenerators as it is at that moment.
            if (this.CodeGenerators != null)
            {
                foreach (var codeGenerator in this.CodeGenerators)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    var definitionReference = GetDefinitionReferenceOfMainModule(codeGenerator.Metadata);
                    var moduleType = codeGenerator.Metadata.ModuleConfigurationType;

                    // Generators whose main module type is null or lacks a DefinitionRefAttribute
                    // give an empty string and are left out; duplicates are not removed.
                    if (!string.IsNullOrWhiteSpace(definitionReference))
                    {
                        yield return new KeyValuePair<string, Type>(definitionReference, moduleType);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the additional references.
        /// </summary>
        /// <param name="includeOptionalModules">If set to <c>true</c> optional modules are included.</param>
        /// <returns>List of module configurations and module definition references</returns>
        internal IEnumerable<KeyValuePair<string, Type>> GetAdditionalModuleConfigurationTypes(bool includeOptionalModules = true)
        {
            // For each generator with metadata, yields its optional referenced types first (only
            // when includeOptionalModules is true) and then its required ones, each paired with
            // its definition reference.
            if (this.CodeGenerators != null)
            {
                foreach (var codeGenerator in this.CodeGenerators)
                {
                    var metaData = codeGenerator.Metadata;
                    // Imports without metadata give no references and are skipped.
                    if (metaData == null)
                        continue;
                    
                    if (includeOptionalModules)
                    {
                        foreach (var optionalModule in metaData.OptionalReferencedModuleConfigurationTypes)
                        {
                            string definitionReference;
                            // Types without a DefinitionRefAttribute are dropped silently, so the
                            // result can be shorter than the declared lists.
                            if (TryGetDefinitionReferenceOfModuleConfigType(optionalModule, out definitionReference))
                            {
                                yield return new KeyValuePair<string, Type>(definitionReference, optionalModule);
                            }
                        }
                    }

                    foreach (var requiredModule in metaData.RequiredReferencedModuleConfigurationTypes)
                    {
                        string definitionReference;
                        if (TryGetDefinitionReferenceOfModuleConfigType(requiredModule, out definitionReference))
                        {
                            yield return new KeyValuePair<string, Type>(definitionReference, requiredModule);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets active code generator instances. But Mef does not decompose them. Therefore the smae code generator is returned by the next FindCodeGenerators method call. 
        /// </summary>
        internal void ResetCodeGenerators()
        {
            // Refresh runs first, which also initializes the wrapper when needed, so the loop
            // below works on a freshly composed CodeGenerators.
            this.Refresh();
            if (this.CodeGenerators != null)
            {
                foreach (var loadedCodeGeneratorsContainer in this.CodeGenerators)
                {
                    // Only generators already created get Reset; checking IsValueCreated avoids
                    // instantiating generators that were never used.
                    if (loadedCodeGeneratorsContainer.IsValueCreated)
                    {
                        loadedCodeGeneratorsContainer.Value.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Compares the meta data.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <param name="definitionReference">The definition reference.</param>
        /// <returns></returns>
        private bool CompareMetaData(ICodeGenerationMetadata metadata, string definitionReference)
        {
            var moduleCodeGenerationRequired = false;

            if (metadata != null)
            {
                // Compares with the invariant culture, which is case-sensitive, against the
                // reference derived from the metadata's main module type.
                moduleCodeGenerationRequired = string.Equals(GetDefinitionReferenceOfMainModule(metadata), definitionReference, StringComparison.InvariantCulture);
            }

            return moduleCodeGenerationRequired;
        }

        /// <summary>
        /// Scans through the directories and reports assemblies that could not be loaded.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        private static void ScanCatalogForMissingAssemblies(DirectoryCatalog catalog)
        {
            // With no directory catalog there is nothing to compare, so the scan ends without
            // messages.
            if (catalog == null)
                return;

            ComposablePartDefinition[] parts;
            try
            {
                // Enumerating Parts loads the assemblies' types; if that fails the scan ends
                // without messages.
                parts = catalog.Parts.ToArray();
            }
            catch (Exception)
            {
                return;
            }

            var loadedFiles = catalog.LoadedFiles.ToArray();
            var foundFiles = Directory.GetFiles(catalog.FullPath, catalog.SearchPattern);
            // Files matching the search pattern are compared by file name with the files the
            // catalog loaded, and each file found but not loaded is reported.
            if (loadedFiles.Length != foundFiles.Length)
            {
                var unloadedFiles = foundFiles.Select(Path.GetFileName).Except(loadedFiles.Select(Path.GetFileName));
                foreach (string unloadedFile in unloadedFiles)
                {
                    new UnableToLoadAssemblyFileMessage(unloadedFile).Submit();
                }
            }

            // A second check compares the part count with the file count, since a file can load
            // yet yield no parts.
            if (parts.Length != foundFiles.Length)
            {
                var tempFileList = new List<string>();

                foreach (var part in parts)
                {
                    // A file name is derived from the part's text: the part "Foo.Bar.Generator"
                    // with pattern "*.dll" gives "Foo.Bar" plus ".dll", that is "Foo.Bar.dll".
                    var partName = part.ToString();
                    partName = partName.Substring(0, partName.LastIndexOf("."));
                    partName += catalog.SearchPattern.Substring(1);
                    tempFileList.Add(partName);
                }

                // Found files that match no derived name are reported, so a file can be reported
                // by both checks.
                var unloadedFiles = foundFiles.Select(Path.GetFileName).Except(tempFileList.Select(Path.GetFileName));
                foreach (string unloadedFile in unloadedFiles)
                {
                    new UnableToLoadAssemblyFileMessage(unloadedFile).Submit();
                }
            }
        }

        /// <summary>
        /// Gets the definition references.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <returns></returns>
        private static string GetDefinitionReferenceOfMainModule(ICodeGenerationMetadata metadata)
        {
            // Returns string.Empty, never null, when the main module type is null or has no
            // DefinitionRefAttribute; metadata itself must not be null.
            var mainModuleType = metadata.ModuleConfigurationType;
            string definitionReference;

            if (null != mainModuleType && TryGetDefinitionReferenceOfModuleConfigType(mainModuleType, out definitionReference))
            {
                return definitionReference;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the definition reference from definition reference attribute. Returns true on success.
        /// </summary>
        /// <param name="mainModuleType">Type of the main module.</param>
        /// <param name="definitionReference">The definition reference.</param>
        /// <returns></returns>
        private static bool TryGetDefinitionReferenceOfModuleConfigType(Type mainModuleType, out string definitionReference)
        {
            // Passing true also finds attributes inherited from base classes.
            var definitionRefAttributes = mainModuleType.GetCustomAttributes(true).OfType<DefinitionRefAttribute>().ToArray();

            if (definitionRefAttributes != null && definitionRefAttributes.Any())
            {
                // Single throws when a type carries more than one DefinitionRefAttribute, so each
                // type must carry at most one.
                definitionReference = definitionRefAttributes.Single().Text;
                return true;
            }
            else
            {
                definitionReference = null;
                return false;
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        private void Refresh()
        {
            // Initialize sets Initialized before it calls back into this method, so this branch is
            // taken only on a first call made through Refresh.
            if (!this.Initialized)
                this.Initialize();

            // Rescans the directory so that assemblies added or removed since the last call are
            // seen.
            if (this.catalog is DirectoryCatalog)
            {
                ((DirectoryCatalog)this.catalog).Refresh();
            }

            try
            {
                // Reading Parts forces type loading so that load failures come up here, before
                // composition.
                var parts = this.catalog.Parts;
            }
            catch (Exception ex)
            {
                // Only type load failures are reported, with each loader exception listed; other
                // exceptions at this point are ignored.
                if (ex is ReflectionTypeLoadException)
                {
                    var typeLoadException = (ReflectionTypeLoadException)ex;
                    var sb = new StringBuilder(ex.Message);
                    sb.AppendLine();
                    sb.AppendLine(ex.StackTrace);
                    sb.AppendLine();
                    sb.AppendLine("Loader exceptions are:");
                    foreach (Exception loaderEx in typeLoadException.LoaderExceptions)
                    {
                        sb.AppendLine(loaderEx.ToString());
                        sb.AppendLine();
                    }

                    new PluginLoadErrorMessage(sb.ToString()).Submit();
                    new PluginLoaderErrorMessage().Submit();
                }       
            }

            try
            {
                // Errors from the missing-assembly scan are swallowed so that composition below
                // still runs.
                ScanCatalogForMissingAssemblies(this.catalog as DirectoryCatalog);
            }
            catch (Exception)
            {}

            var aggregatedCatalog = new AggregateCatalog(new[] { this.catalog });
            try
            {
                // A new container is built on each refresh, and ComposeParts fills the ImportMany
                // property CodeGenerators on this instance.
                var container = new CompositionContainer(aggregatedCatalog);
                container.ComposeParts(this);
            }
            catch (Exception ex)
            {
                // Composition failures are handed to the component, and CodeGenerators keeps
                // whatever value it had before.
                CodeGenerationControllerComponent.HandlePluginInstantiationError(ex);
            }
        }

        #endregion
    }
}
