namespace torneTec.Veos.Common.Components
{
    using System.Collections.Generic;
    using torneTec.CmnEcuConfigBaseServices;
    using torneTec.Veos.Common.Components.CodeGenerationController.Enumerations;

    /// <summary>
    /// Arranges module configurations into code generation jobs and runs them.
    /// </summary>
    public interface ICodeGenerationArranger
    {
        /// <summary>
        /// Gets the code generation jobs.
        /// </summary>
        IEnumerable<ICodeGenerationJob> CodeGenerationJobs { get; }

        /// <summary>
        /// Gets the appended module configurations.
        /// </summary>
        IEnumerable<IModule> ModuleConfigurations { get; }

        /// <summary>
        /// Gets or sets where the generic implementation is located.
        /// </summary>
        GenericImplementationLocation GenericImplementationBehaviorSetting { get; set; }

        /// <summary>
        /// Appends a module configuration; a main module configuration gets its own job.
        /// </summary>
        /// <param name="module">The module configuration.</param>
        /// <param name="isAdditionalModule">Whether the module configuration is only referenced by a job.</param>
        void AppendModuleConfiguration(IModule module, bool isAdditionalModule);

        /// <summary>
        /// Removes a module configuration and its job.
        /// </summary>
        /// <param name="module">The module configuration.</param>
        /// <param name="removeDependentJobsModule">Whether the jobs that require the module configuration are removed too.</param>
        void RemoveModuleConfiguration(IModule module, bool removeDependentJobsModule);

        /// <summary>
        /// Starts the code generation.
        /// </summary>
        /// <param name="outputDirectory">The output directory.</param>
        /// <returns>One result per code generation job.</returns>
        IEnumerable<IGenerationResult> StartCodeGeneration(string outputDirectory);
    }
}
