/*
 * Collects module configurations and the code generation jobs made from them, then runs generation
 * as a fixed sequence: prepare the output directory, check preconditions, validate, generate code
 * files per job, build and export variable descriptions, and pair each job's code files with a
 * variable description result by definition reference. Each phase saves the message forwarder
 * context, submits a progress message with that context, and restores it in a finally block, so a
 * failing phase still leaves the context as it was. Failures are reported as messages and surface
 * as CodeGenerationControllerException. Variable description results depend on the component's
 * static part already existing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using torneTec.CmnEcuConfigBaseServices;
using torneTec.Veos.Common.Components.CodeGenerationController.Enumerations;
using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
using torneTec.Veos.Common.Components.CodeGenerationController.Messages;
using torneTec.Veos.Common.Components.CodeGenerationController.Properties;
using torneTec.Veos.Common.Libraries.BuilderCore;
using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription;
using torneTec.Veos.Common.Libraries.BuilderTypes;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.Exceptions;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

namespace torneTec.Veos.Common.Components.CodeGenerationController.Internal
{
    internal class CodeGenerationArranger : ICodeGenerationArranger
    {
        #region Constant, Static & ReadOnly fields

        /// <summary>
        /// Shared by every arranger and built on a neutral platform; used for jobs whose code files
        /// have no matching variable description result.
        /// </summary>
        private static readonly IVariableDescription EmptyVariableDescription = new VariableDescription(
            new NeutralTargetPlatform());

        /// <summary>
        /// Jobs in append order; code generation and variable descriptions are produced in this
        /// same order.
        /// </summary>
        private readonly IList<ICodeGenerationJob> containedJobs;

        /// <summary>
        /// A set, so appending the same module twice keeps one entry, but a non-additional module
        /// still gets a second job each time.
        /// </summary>
        private readonly ISet<IModule> moduleConfigurations;

        #endregion

        #region Properties

        public IEnumerable<ICodeGenerationJob> CodeGenerationJobs
        {
            get
            {
                // Returns a snapshot, so later appends or removals do not disturb a caller's
                // enumeration.
                return this.containedJobs.ToArray();
            }
        }

        public IEnumerable<IModule> ModuleConfigurations
        {
            get
            {
                return this.moduleConfigurations.ToArray();
            }
        }

        public GenericImplementationLocation GenericImplementationBehaviorSetting
        {
            get;
            set;
        }

        internal ITargetPlatform SelectedPlatform
        {
            get;
            private set;
        }

        #endregion

        #region Constructors and Destructors

        public CodeGenerationArranger(ITargetPlatform targetPlatform)
        {
            if (targetPlatform == null)
            {
                throw new ArgumentNullException("targetPlatform");
            }

            this.SelectedPlatform = targetPlatform;
            this.containedJobs = new List<ICodeGenerationJob>();
            this.moduleConfigurations = new HashSet<IModule>();

            // Each new arranger calls Renew on the shared log handler instance when it is
            // constructed.
            CodeGenerationLogHandler.Instance.Renew();
        }

        #endregion

        #region Public methods

        public void AppendModuleConfiguration(IModule module, bool isAdditionalModule)
        {
            if (module == null)
            {
                throw new CodeGenerationControllerException(
                    "No module configuration specified.",
                    new ArgumentNullException("module"));
            }

            // Additional modules are only stored in the set (visible through ModuleConfigurations
            // and the lookup by definition reference) and get no job of their own.
            this.moduleConfigurations.Add(module);

            if (isAdditionalModule == false)
            {
                this.containedJobs.Add(CodeGenerationJob.CreateNew(this, module.DefinitionReference));
            }
        }

        public void RemoveModuleConfiguration(IModule module, bool removeDependentJobsModule)
        {
            if (module == null)
            {
                throw new CodeGenerationControllerException(
                    "No module configuration specified.",
                    new ArgumentNullException("module"));
            }

            // Jobs are removed only when the module was actually in the set; ToArray takes the
            // matches first so the list is not changed while it is being enumerated.
            var itemsRemoved = this.moduleConfigurations.Remove(module);

            if (itemsRemoved)
            {
                foreach (
                    var job in
                        this.containedJobs
                            .Where(item => String.Equals(item.DefinitionReferenceOfModuleConfiguration, module.DefinitionReference, StringComparison.InvariantCulture)).ToArray())
                {
                    this.containedJobs.Remove(job);
                }
            }

            // The optional second pass also drops every job whose required module definitions
            // contain the removed module's definition reference.
            if (itemsRemoved && removeDependentJobsModule)
            {
                foreach (
                    var job in
                        this.containedJobs.Where(item => item.GetRequiredModuleDefinitions().Contains(module.DefinitionReference)).ToArray())
                {
                    this.containedJobs.Remove(job);
                }
            }
        }

        /// <summary>
        /// Returns one result per job, in job order. Controller exceptions are rethrown as they
        /// are, CodeGenerationException is wrapped, and any other exception also submits an
        /// unhandled-error message and a finished-with-errors message before being wrapped.
        /// </summary>
        public IEnumerable<IGenerationResult> StartCodeGeneration(string outputDirectory)
        {
            // Declared here so the outer finally can also clear the context; after the inner
            // finally has set it to null, that later call only removes the current context.
            IMessageForwarderContext currentContext = null;
            try
            {
                new CodeGenerationStartedMessage().SubmitWithContext(false);
                // Replaces outputDirectory with its absolute form, which every later phase then
                // uses.
                CheckOutputDirectory(ref outputDirectory);

                VerifyModuleConfigurations();

                Tuple<string, ICodeFileCollection>[] codeFiles;
                try
                {
                    currentContext = BuilderCore.Default.MessageForwarder.SaveCurrentContext();
                    new CreatingCodeFilesMessage(outputDirectory).SubmitWithContext(false);
                    codeFiles = this.CreateCodeFiles(outputDirectory);
                }
                finally
                {
                    RestoreMessageForwarderContext(ref currentContext);
                }
                // Runs only after every job has produced code files; its phases manage their own
                // contexts.
                Tuple<string, VariableDescriptionResult>[] varDescResults = this.ExportVariableDescriptions(outputDirectory);
                
                new CollectingResultsMessage().Submit();
                var results = this.CreateCodeGenerationResults(codeFiles, varDescResults);

                new CodeGenerationFinishedMessage().Submit();

                return results;
            }
            catch (CodeGenerationControllerException ce)
            {
                new CodeGenerationGenericErrorMessage(ce.Message).Submit();
                throw;
            }
            catch (CodeGenerationException ce)
            {
                new CodeGenerationGenericErrorMessage(ce.Message).Submit();
                throw new CodeGenerationControllerException(Resources.ErrorMessages_StartCodeGeneration_ErrorOccurred, ce);
            }
            catch (Exception e)
            {
                var errorMessage = new UnhandledCodeGenerationErrorMessage(e.ToString()).Submit().MessageText;

                new CodeGenerationFinishedWithErrorsMessage().Submit();

                throw new CodeGenerationControllerException(errorMessage, e);
            }
            finally
            {
                RestoreMessageForwarderContext(ref currentContext);
            }
        }

        #endregion

        #region Non-Public methods

        /// <summary>
        /// Any failure, including an invalid path rejected by GetFullPath, reports the path as it
        /// stood at that point and wraps the error.
        /// </summary>
        private static void CheckOutputDirectory(ref string outputDirectory)
        {
            try
            {
                // Convert relative portions of the path to absolute paths
                outputDirectory = Path.GetFullPath(outputDirectory);

                // Ensure the directory exists
                if (Directory.Exists(outputDirectory) == false)
                {
                    Directory.CreateDirectory(outputDirectory);
                }
            }
            catch (Exception e)
            {
                new TargetDirectoryAccessFailedMessage(outputDirectory).Submit();

                throw new CodeGenerationControllerException("Error while accessing directory: " + outputDirectory, e);
            }
        }

        /// <summary>
        /// Always removes the current context, restores the saved one if there is one, and nulls
        /// the caller's variable so a repeated call does not restore it twice.
        /// </summary>
        private static void RestoreMessageForwarderContext(ref IMessageForwarderContext context)
        {
            BuilderCore.Default.MessageForwarder.RemoveContext();
            if (context != null)
            {
                BuilderCore.Default.MessageForwarder.RestoreMessageContext(context);
            }
            context = null;
        }

        private void CheckPreconditions()
        {
            var preCheckOk = true;
            foreach (var containedJob in this.containedJobs)
            {
                // The && short-circuits: with jobs A, B, C where B fails, C's CheckPreconditions
                // is never called. With no jobs the check passes.
                preCheckOk = preCheckOk && containedJob.CheckPreconditions();
            }

            if (preCheckOk == false)
            {
                throw new CodeGenerationControllerException(Resources.ErrorMessages_CheckPreconditions_Failure);
            }
            
        }

        /// <summary>
        /// Works in two phases, each under its own message context: descriptions are first built in
        /// memory, then exported to the output directory.
        /// </summary>
        private Tuple<string, VariableDescriptionResult>[] ExportVariableDescriptions(string outputDirectory)
        {
            IMessageForwarderContext currentContext = null;
            // Cache in first step
            Tuple<string, IVariableDescription>[] varDescFiles;
            try
            {
                currentContext = BuilderCore.Default.MessageForwarder.SaveCurrentContext();
                new ImportingVariableDescriptionsMessage().SubmitWithContext(false);
                // generate variable description
                varDescFiles = this.GenerateVariableDescriptions();
            }
            finally
            {
                RestoreMessageForwarderContext(ref currentContext);
            }


            Tuple<string, VariableDescriptionResult>[] variableDescriptions;
            try
            {
                currentContext = BuilderCore.Default.MessageForwarder.SaveCurrentContext();
                new ExportingVariableDescriptionsMessage().SubmitWithContext(false);

                // export variable description
                variableDescriptions = this.ExportVariableDescriptions(varDescFiles, outputDirectory);
            }
            finally
            {
                RestoreMessageForwarderContext(ref currentContext);
            }

            return variableDescriptions;
        }

        private void ValidateModuleConfigurations()
        {
            bool allOk = true;
            foreach (var containedJob in this.containedJobs)
            {
                // Short-circuits like CheckPreconditions, so jobs after the first invalid one are
                // not validated.
                allOk = allOk && containedJob.Validate();
            }

            if (allOk == false)
            {
                throw new CodeGenerationControllerException(Resources.ErrorMessages_ValidateModuleConfigurations_Failure);
            }
        }

        private void VerifyModuleConfigurations()
        {
            IMessageForwarderContext currentContext = null;
            try
            {
                currentContext = BuilderCore.Default.MessageForwarder.SaveCurrentContext();
                new PreconditionCheckMessage().SubmitWithContext(false);

                // Preconditions *must* be checked before verification
                // Verification is used for validation of functional characteristics not directly related to technical infrastructure
                // in case one of the preconditions is not met. Results of this validation may be garbage!
                this.CheckPreconditions();
            }
            finally
            {
                RestoreMessageForwarderContext(ref currentContext);
            }
            // Reached only if CheckPreconditions did not throw, so validation never runs on jobs
            // that failed their preconditions.
            try
            {
                currentContext = BuilderCore.Default.MessageForwarder.SaveCurrentContext();
                new ConfigurationVerificationMessage().SubmitWithContext(false);
                this.ValidateModuleConfigurations();
            }
            finally
            {
                RestoreMessageForwarderContext(ref currentContext);
            }
        }

        /// <summary>
        /// Stops at the first job that returns null; jobs before it have already generated their
        /// files. Each tuple carries the job's definition reference for later matching.
        /// </summary>
        private Tuple<string, ICodeFileCollection>[] CreateCodeFiles(string outputDirectory)
        {
            var result = new List<Tuple<string, ICodeFileCollection>>();

            foreach (var containedJob in this.containedJobs)
            {
                // generate code
                var codeFiles = containedJob.GenerateCode(outputDirectory);

                if (codeFiles == null)
                {
                    throw new CodeGenerationControllerException(Resources.ErrorMessages_CreateCodeFiles_NoResult);
                }

                result.Add(new Tuple<string, ICodeFileCollection>(containedJob.DefinitionReferenceOfModuleConfiguration, codeFiles));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns true for null, and for a group that has no non-null variables and either no
        /// non-null subgroups or only subgroups that are empty themselves. Example: a group with no
        /// variables and one subgroup holding one variable gives direct false, hierarchical true
        /// and a non-empty subgroup, so the result is false. A group whose only subgroups are null
        /// counts as empty.
        /// </summary>
        private bool IsVariableDescriptorGroupEmpty(IVariableDescriptorGroup variables)
        {
            bool result = variables != null;

            bool direct = result && variables.Variables.Any(item => item != null);
            bool hierarchical = result && variables.Groups.Any(item => item != null);
            hierarchical = hierarchical && (variables.Groups.All(item => this.IsVariableDescriptorGroupEmpty(item)) == false);

            result = result && (direct || hierarchical);
            return result == false;
        }

        private Tuple<string, IVariableDescription>[] GenerateVariableDescriptions()
        {
            var result = new List<Tuple<string, IVariableDescription>>();

            foreach (var containedJob in this.containedJobs)
            {
                // Each job gets its own description, built on the selected platform.
                var varDesc = new VariableDescription(this.SelectedPlatform);
                // generate variable description
                var variables = containedJob.CreateVariableDescription();

                if (variables == null)
                {
                    throw new CodeGenerationControllerException(Resources.ErrorMessages_GenerateVariableDescriptions_NoResult);
                }

                // check if result is empty
                if (this.IsVariableDescriptorGroupEmpty(variables))
                {
                    // if so the module job was "nothing to do"
                    continue;
                }

                varDesc.AddVariableDescriptorGroup(variables);

                result.Add(new Tuple<string, IVariableDescription>(containedJob.DefinitionReferenceOfModuleConfiguration, varDesc));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Pairs each code file tuple with the first variable description result that has the same
        /// definition reference, falling back to emptyResult, which is shared by every unmatched
        /// job and uses the temp directory.
        /// </summary>
        private IEnumerable<IGenerationResult> CreateCodeGenerationResults(Tuple<string, ICodeFileCollection>[] codeFiles,
            Tuple<string, VariableDescriptionResult>[] varDescResults)
        {
            // as some generation jobs may have no variable descriptions they need to be handled separately
            // results without variable description shall point to base variable description with only connection-related data
            var emptyResult = new VariableDescriptionResult(
                CodeGenerationControllerComponent.CodeGenerationControllerInstance.RpVariableDescriptionHandler,
                EmptyVariableDescription) { 
                    Name = "EmptyResult", 
                    WorkingDirectory = Path.GetTempPath() };

            var results = new List<IGenerationResult>();
            ISet<string> processedDefinitionReferences = new HashSet<string>();
            foreach (var codeFile in codeFiles)
            {
                string definitionReference = codeFile.Item1;
                var varDescResult = varDescResults.FirstOrDefault(item => String.Equals(item.Item1, definitionReference, StringComparison.InvariantCulture));
                if (varDescResult != null)
                {
                    results.Add(new GenerationResult(codeFile.Item2, varDescResult.Item2));
                    processedDefinitionReferences.Add(definitionReference);

                    continue;
                }

                results.Add(new GenerationResult(codeFile.Item2, emptyResult));
                processedDefinitionReferences.Add(definitionReference);
            }

            // unlikely to happen - but to be safe
            if (processedDefinitionReferences.Count < varDescResults.Length)
            {
                throw new CodeGenerationControllerException(Resources.ErrorMessages_CreateCodeGenerationResults_ResultImbalance);
            }

            return results.ToArray();
        }

        /// <summary>
        /// SingleOrDefault returns null when nothing matches and throws when two modules share the
        /// reference; the caller turns both cases into distinct errors.
        /// </summary>
        private IModule GetModuleByDefinitionReference(string definitionReference)
        {
            var variants = this.moduleConfigurations.Where(item => String.Equals(item.DefinitionReference, definitionReference, StringComparison.InvariantCulture));
            return variants.SingleOrDefault();
        }

        /// <summary>
        /// Generated descriptions come first, in their own order; then every job reference not yet
        /// handled gets an empty description for the selected platform. Except also drops duplicate
        /// references.
        /// </summary>
        private Tuple<string, VariableDescriptionResult>[] ExportVariableDescriptions(
            IEnumerable<Tuple<string, IVariableDescription>> varDescFiles, string outputDirectory)
        {
            var results = new List<Tuple<string, VariableDescriptionResult>>();

            // handle modules which do generate variable descriptions
            var processedModules = new List<string>();
            foreach (var varDesc in varDescFiles)
            {
                string definitionReference = varDesc.Item1;
                var result = this.CreateVariableDescriptionResult(outputDirectory, definitionReference, varDesc.Item2);

                processedModules.Add(definitionReference);
                results.Add(new Tuple<string, VariableDescriptionResult>(definitionReference, result));

            }

            // handle modules which do not generate variable descriptions
            var remainingModules = this.containedJobs.Select(job => job.DefinitionReferenceOfModuleConfiguration).Except(processedModules).ToArray();
            foreach (var definitionReference in remainingModules)
            {
                var result = this.CreateVariableDescriptionResult(outputDirectory, definitionReference, new VariableDescription(this.SelectedPlatform));

                results.Add(new Tuple<string, VariableDescriptionResult>(definitionReference, result));
            }

            return results.ToArray();
        }

        private VariableDescriptionResult CreateVariableDescriptionResult(string outputDirectory,
                                                                          string definitionReference, IVariableDescription variableDescription)
        {
            IModule module = null;
            try
            {
                // Any exception from the lookup is reported as multiple configurations for this
                // reference.
                module = this.GetModuleByDefinitionReference(definitionReference);
            }
            catch (Exception)
            {
                throw new CodeGenerationControllerException(
                    String.Format(Resources.ErrorMessages_ExportVariableDescriptions_MultipleConfigurations,
                                  definitionReference));
            }

            // Throws NullReferenceException if the component has not created its part yet.
            var result = new VariableDescriptionResult(CodeGenerationControllerComponent.CodeGenerationControllerInstance.RpVariableDescriptionHandler, variableDescription);
            if (module != null)
            {
                // The result takes the module's name and the output directory as its working
                // directory.
                result.Name = module.GetName();
                result.WorkingDirectory = outputDirectory;

                var job = this.containedJobs.FirstOrDefault(item => String.Equals(item.DefinitionReferenceOfModuleConfiguration, definitionReference, StringComparison.InvariantCulture));
                if (job != null)
                {
                    // Registers the first matching job's AsapMcd2McUpdater as the result's ASAP
                    // update callback.
                    result.AddAsapUpdateCallback(job.AsapMcd2McUpdater);
                }
            }
            else
            {
                // A reference with no stored module is an error, even though a job exists for it.
                throw new CodeGenerationControllerException(
                    String.Format(Resources.ErrorMessages_ExportVariableDescriptions_NoModuleConfigurations,
                                  definitionReference));
            }
            return result;
        }

        #endregion
    }
}
