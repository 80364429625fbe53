// Stand-in for the builder host framework: the code generator plug-in contract, target platforms and VPU topologies.
namespace torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration
{
    using System.Collections.Generic;
    using torneTec.CmnEcuConfigBaseServices;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

    public interface ITargetPlatform
    {
        string Name { get; }
    }

    public interface ICodeGeneratorProperties
    {
        bool IsComplete { get; }

        string ModuleConfigurationDefinitionReference { get; }

        string[] RequiredModuleConfigurationDefinitionReferences { get; }

        string[] OptionalModuleConfigurationDefinitionReferences { get; }
    }

    public interface ICodeGeneratorConfiguration
    {
        bool CopyGenericFiles { get; set; }

        /// <summary>Gets the module configurations that the next module view is built from.</summary>
        ICollection<IModule> ModuleConfigurations { get; }
    }

    public interface ICodeGenerator
    {
        ICodeGeneratorProperties Properties { get; }

        ICodeGeneratorConfiguration Configuration { get; }

        void CreateModuleView();

        bool Validate();

        ICodeFileCollection StartCodeGeneration(ITargetPlatform targetPlatform, string outputDirectory);

        IVariableDescriptorGroup GetAccessibleVariables();

        void Reset();
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration
{
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;

    public class TargetPlatform : ITargetPlatform
    {
        public TargetPlatform(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public class NeutralTargetPlatform : TargetPlatform
    {
        public NeutralTargetPlatform()
            : base("Neutral")
        {
        }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Exceptions
{
    using System;

    /// <summary>Thrown by a code generator that fails to generate.</summary>
    public class CodeGenerationException : Exception
    {
        public CodeGenerationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Topology
{
    public interface IVpuTopology
    {
        string Name { get; }
    }

    public interface IVpuTopologyUpdater
    {
        void UpdateVpuTopology(IVpuTopology vpu);
    }

    public class VpuTopology : IVpuTopology
    {
        public VpuTopology(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace torneTec.Veos.Common.Libraries.CodeGenerationBase.MetaData
{
    using System;
    using System.ComponentModel.Composition;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;

    public interface ICodeGenerationMetadata
    {
        Type ModuleConfigurationType { get; }

        string BasicSoftwareName { get; }

        Type[] RequiredReferencedModuleConfigurationTypes { get; }

        Type[] OptionalReferencedModuleConfigurationTypes { get; }
    }

    /// <summary>Exports a code generator plug-in with its metadata.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CodeGeneratorExportAttribute : ExportAttribute, ICodeGenerationMetadata
    {
        public CodeGeneratorExportAttribute(string basicSoftwareName, Type moduleConfigurationType,
            Type[] requiredReferencedModuleConfigurationTypes, Type[] optionalReferencedModuleConfigurationTypes)
            : base(typeof(ICodeGenerator))
        {
            this.BasicSoftwareName = basicSoftwareName;
            this.ModuleConfigurationType = moduleConfigurationType;
            this.RequiredReferencedModuleConfigurationTypes = requiredReferencedModuleConfigurationTypes;
            this.OptionalReferencedModuleConfigurationTypes = optionalReferencedModuleConfigurationTypes;
        }

        public Type ModuleConfigurationType { get; private set; }

        public string BasicSoftwareName { get; private set; }

        public Type[] RequiredReferencedModuleConfigurationTypes { get; private set; }

        public Type[] OptionalReferencedModuleConfigurationTypes { get; private set; }
    }
}
