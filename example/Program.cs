// The builder host's part, and no more: starts the component in the host stand-in and runs one code generation.
namespace torneTec.Veos.Examples.CodeGenerationController
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using torneTec.CmnEcuConfigBaseServices;
    using torneTec.Veos.Common.Components;
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Topology;
    using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;

    /// <summary>
    /// Turns command-line module specs into module configurations, runs code generation for them
    /// and prints the generated files; Main returns 0 on success and 1 for bad arguments or a
    /// failed generation.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: <outputDirectory> <Definition>:<Name>[:<parameter>=<value>,...] [<module>...]";

        private static int Main(string[] args)
        {
            // At least the output directory and one module spec are needed, so modules[0] is later
            // guaranteed to exist.
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }

            // Both components are added before Start, and the controller is looked up only after
            // Start.
            ComponentContainer.Default.Add(new VariableDescriptionHandlerComponent());
            ComponentContainer.Default.Add(new CodeGenerationControllerComponent());
            ComponentContainer.Default.Start();

            var controller = ComponentContainer.Default.GetProvidedComponentPart<ICodeGenerationController>(true);
            var definitionReferences = controller.GetSupportedDefinitionReferences();
            Console.WriteLine("Supported definition references: " + string.Join(", ", definitionReferences));

            var modules = new List<ModuleConfiguration>();
            // Every argument after the output directory is a module spec, and the first one that
            // cannot be parsed stops the run before anything is generated.
            foreach (var argument in args.Skip(1))
            {
                var module = CreateModule(controller, definitionReferences, argument);
                if (module == null)
                {
                    Console.Error.WriteLine("'" + argument + "' is not <Definition>:<Name>[:<parameter>=<value>,...] with a supported definition.");
                    return 1;
                }

                modules.Add(module);
            }

            try
            {
                var arranger = controller.CreateCodeGenerator(new TargetPlatform("VEOS"));
                for (var index = 0; index < modules.Count; index++)
                {
                    // The flag is false only for the first module and true for each later one.
                    arranger.AppendModuleConfiguration(modules[index], index > 0);
                }

                // Only jobs that report meta-model update support get a topology, and it is named
                // after the first module.
                foreach (var job in arranger.CodeGenerationJobs.Where(job => job.MetaModelUpdateSupported))
                {
                    job.UpdateMetaModel(new VpuTopology(modules[0].Name));
                }

                foreach (var result in arranger.StartCodeGeneration(args[0]))
                {
                    Console.WriteLine("Header files: " + string.Join(", ", result.CodeFiles.GetFiles(CodeFileType.Header)));
                    Console.WriteLine("Source files: " + string.Join(", ", result.CodeFiles.GetFiles(CodeFileType.Source)));
                    Console.WriteLine("Variable description: " + result.VariableDescriptionFile.FullPath);
                    Console.WriteLine("IF_DATA: " + result.UpdateResultingVariableDescriptionFile("UserDefIF_DATA").TrimEnd());
                }
            }
            catch (CodeGenerationControllerException e)
            {
                Console.Error.WriteLine("Code generation failed: " + e.Message);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Parses "Def:Name[:k=v,...]", so "Adder:a1:gain=2,offset=0" yields a module named a1 with
        /// gain set to "2" and offset to "0"; it returns null on any malformed part instead of
        /// throwing.
        /// </summary>
        private static ModuleConfiguration CreateModule(ICodeGenerationController controller, string[] definitionReferences, string argument)
        {
            var fields = argument.Split(':');
            // Split always gives at least one field, so fields[0] is safe here; the match is an
            // ordinal suffix test on "/" plus the definition, and the first matching reference
            // wins.
            var definitionReference = definitionReferences.FirstOrDefault(reference => reference.EndsWith("/" + fields[0], StringComparison.Ordinal));
            if (fields.Length < 2 || fields.Length > 3 || fields[1].Length == 0 || definitionReference == null)
            {
                return null;
            }

            var module = (ModuleConfiguration)Activator.CreateInstance(controller.SupportedCodeGeneratorMetaInfo[definitionReference]);
            module.Name = fields[1];
            // A trailing comma, as in "gain=2,", leaves an empty last parameter that fails the
            // check below and rejects the whole spec.
            foreach (var parameter in fields.Length == 3 ? fields[2].Split(',') : new string[0])
            {
                var pair = parameter.Split('=');
                // An empty value such as "gain=" is accepted, but a missing key or a second '=' is
                // rejected.
                if (pair.Length != 2 || pair[0].Length == 0)
                {
                    return null;
                }

                module.Parameters[pair[0]] = pair[1];
            }

            return module;
        }
    }
}
