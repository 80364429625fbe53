// Stand-in for a code generator plug-in: generates the C configuration of a Com module from its parameters.
namespace torneTec.Veos.Stubs.CodeGenerators
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using torneTec.CmnEcuConfigBaseServices;
    using torneTec.Veos.Common.Libraries.BuilderCore.IO;
    using torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription;
    using torneTec.Veos.Common.Libraries.BuilderTypes;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Exceptions;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Topology;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
    using torneTec.Veos.Common.Libraries.CodeGenerationBase.MetaData;

    [CodeGeneratorExport("Com", typeof(ComModuleConfiguration), new[] { typeof(EcuCModuleConfiguration) }, new[] { typeof(DetModuleConfiguration) })]
    public class ComCodeGenerator : ICodeGenerator, ICodeGeneratorProperties, ICodeGeneratorConfiguration, IAsapMcd2McUpdater, IVpuTopologyUpdater
    {
        private readonly List<IModule> moduleConfigurations = new List<IModule>();
        private ModuleConfiguration com;
        private ModuleConfiguration ecuC;
        private ModuleConfiguration det;
        private IVpuTopology vpu;

        public ICodeGeneratorProperties Properties
        {
            get { return this; }
        }

        public ICodeGeneratorConfiguration Configuration
        {
            get { return this; }
        }

        public bool IsComplete
        {
            get { return true; }
        }

        public string ModuleConfigurationDefinitionReference
        {
            get { return ModuleConfiguration.DefinitionReferenceOf(typeof(ComModuleConfiguration)); }
        }

        public string[] RequiredModuleConfigurationDefinitionReferences
        {
            get { return new[] { ModuleConfiguration.DefinitionReferenceOf(typeof(EcuCModuleConfiguration)) }; }
        }

        public string[] OptionalModuleConfigurationDefinitionReferences
        {
            get { return new[] { ModuleConfiguration.DefinitionReferenceOf(typeof(DetModuleConfiguration)) }; }
        }

        public bool CopyGenericFiles { get; set; }

        public ICollection<IModule> ModuleConfigurations
        {
            get { return this.moduleConfigurations; }
        }

        /// <summary>Takes the configuration added last for each definition reference, then empties the list for the next run.</summary>
        public void CreateModuleView()
        {
            this.com = this.LastAdded(this.ModuleConfigurationDefinitionReference);
            this.ecuC = this.LastAdded(this.RequiredModuleConfigurationDefinitionReferences[0]);
            this.det = this.LastAdded(this.OptionalModuleConfigurationDefinitionReferences[0]);
            this.moduleConfigurations.Clear();
        }

        /// <summary>The parameter values become C initialisers: each must be a whole number.</summary>
        public bool Validate()
        {
            long number;
            return this.com.Parameters.Values.All(value => long.TryParse(value, out number));
        }

        public ICodeFileCollection StartCodeGeneration(ITargetPlatform targetPlatform, string outputDirectory)
        {
            var name = this.com.GetName();
            var header = new StringBuilder();
            header.AppendLine("#ifndef " + name.ToUpperInvariant() + "_CFG_H");
            header.AppendLine("#define " + name.ToUpperInvariant() + "_CFG_H");
            foreach (var parameter in this.com.Parameters)
            {
                header.AppendLine("#define " + this.VariableName(parameter.Key) + "_Value " + parameter.Value);
                header.AppendLine("extern const long " + this.VariableName(parameter.Key) + ";");
            }

            header.AppendLine("#define COM_ECUC_CONFIGURATION \"" + this.ecuC.GetName() + "\"");
            if (this.det != null)
            {
                header.AppendLine("#define COM_DET_CONFIGURATION \"" + this.det.GetName() + "\"");
            }

            header.AppendLine("#define COM_TARGET_PLATFORM \"" + targetPlatform.Name + "\"");
            if (this.vpu != null)
            {
                header.AppendLine("#define COM_VPU_NAME \"" + this.vpu.Name + "\"");
            }

            header.AppendLine("#endif");
            var source = new StringBuilder("#include \"" + name + "_Cfg.h\"" + Environment.NewLine);
            foreach (var parameter in this.com.Parameters)
            {
                source.AppendLine("const long " + this.VariableName(parameter.Key) + " = " + parameter.Value + ";");
            }

            var codeFiles = new CodeFileCollection();
            try
            {
                codeFiles.Add(WriteFile(outputDirectory, name + "_Cfg.h", header.ToString()), CodeFileType.Header);
                codeFiles.Add(WriteFile(outputDirectory, name + "_Cfg.c", source.ToString()), CodeFileType.Source);
                if (this.CopyGenericFiles)
                {
                    codeFiles.Add(WriteFile(outputDirectory, "Com_Generic.h", "typedef long Com_ValueType;" + Environment.NewLine), CodeFileType.Header);
                }
            }
            catch (IOException e)
            {
                throw new CodeGenerationException("The Com code files could not be written: " + e.Message, e);
            }

            return codeFiles;
        }

        public IVariableDescriptorGroup GetAccessibleVariables()
        {
            var group = new VariableDescriptorGroup(this.com.GetName());
            foreach (var parameter in this.com.Parameters)
            {
                group.AddVariableDescriptor(new VariableDescriptor(this.VariableName(parameter.Key), "SLONG"));
            }

            return group;
        }

        public void Reset()
        {
            this.moduleConfigurations.Clear();
            this.com = this.ecuC = this.det = null;
        }

        public string CreateIfDataSection()
        {
            var ifData = new StringBuilder("/begin IF_DATA COM " + this.com.GetName() + Environment.NewLine);
            foreach (var parameter in this.com.Parameters)
            {
                ifData.AppendLine("PARAMETER " + parameter.Key + " " + parameter.Value);
            }

            return ifData.Append("/end IF_DATA").ToString();
        }

        public string CreateA2MlSection()
        {
            return "/begin A2ML block \"IF_DATA\" taggedstruct { \"COM\" struct { char[32]; taggedstruct { (\"PARAMETER\" struct { char[32]; long; })*; }; }; }; /end A2ML";
        }

        public string CreateMemorySegments()
        {
            return "/begin MEMORY_SEGMENT " + this.com.GetName() + "_Cfg \"\" DATA RAM INTERN 0x0 0x" + (4 * this.com.Parameters.Count).ToString("X") + " -1 -1 -1 -1 -1 /end MEMORY_SEGMENT";
        }

        public void UpdateVpuTopology(IVpuTopology vpu)
        {
            this.vpu = vpu;
        }

        private static string WriteFile(string outputDirectory, string fileName, string content)
        {
            var path = Path.Combine(outputDirectory, fileName);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>The name of a parameter's C variable, which is also its A2L measurement.</summary>
        private string VariableName(string parameterName)
        {
            return this.com.GetName() + "_" + parameterName;
        }

        private ModuleConfiguration LastAdded(string definitionReference)
        {
            return this.moduleConfigurations.OfType<ModuleConfiguration>().LastOrDefault(module => module.DefinitionReference == definitionReference);
        }
    }
}
