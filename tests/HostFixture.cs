namespace torneTec.Veos.Common.Components.CodeGenerationController.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using torneTec.CmnEcuConfigBaseServices;
    using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
    using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
    using Xunit;

    /// <summary>
    /// Starts the host stand-in's container once, as the host does, with the variable description handler
    /// and the component; the plug-in stand-in lies in Plugins/ of the test output.
    /// </summary>
    public sealed class HostFixture
    {
        public HostFixture()
        {
            ComponentContainer.Default.Add(new VariableDescriptionHandlerComponent());
            ComponentContainer.Default.Add(new CodeGenerationControllerComponent());
            this.StartupMessages = MessageTypesDuring(ComponentContainer.Default.Start);
            this.Controller = ComponentContainer.Default.GetProvidedComponentPart<ICodeGenerationController>(true);
        }

        public ICodeGenerationController Controller { get; private set; }

        public string[] StartupMessages { get; private set; }

        /// <summary>
        /// The forwarder is shared by the whole process and keeps every message. Skipping the count
        /// taken before the action leaves only the messages the action submitted. If the action
        /// throws, nothing is returned.
        /// </summary>
        public static string[] MessageTypesDuring(Action action)
        {
            var forwarder = Libraries.BuilderCore.BuilderCore.Default.MessageForwarder;
            var before = forwarder.Messages.Count;
            action();

            return forwarder.Messages.Skip(before).Select(message => message.GetType().Name).ToArray();
        }

        public static string NewOutputDirectory()
        {
            // Each call gives a new path ("N" is 32 hex digits with no hyphens). The directory
            // itself is not created here.
            return Path.Combine(Path.GetTempPath(), "cgc-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>Creates a module configuration from the type that the controller gives for a definition.</summary>
        public ModuleConfiguration Module(string definition, string name, params string[] parameters)
        {
            // The type the controller gives must derive from ModuleConfiguration and have a public
            // parameterless constructor.
            var module = (ModuleConfiguration)Activator.CreateInstance(this.Controller.SupportedCodeGeneratorMetaInfo["/AUTOSAR/EcucDefs/" + definition]);
            module.Name = name;
            // "A=b=c" splits into three parts and keeps only "b" as the value. A parameter without
            // '=' throws when parameter[1] is read, and a repeated name overwrites the earlier
            // value.
            foreach (var parameter in parameters.Select(parameter => parameter.Split('=')))
            {
                module.Parameters[parameter[0]] = parameter[1];
            }

            return module;
        }

        /// <summary>Creates an arranger with the first module as main module and the others as additional modules.</summary>
        public ICodeGenerationArranger Arranger(params IModule[] modules)
        {
            var arranger = this.Controller.CreateCodeGenerator(new TargetPlatform("VEOS"));
            for (var index = 0; index < modules.Length; index++)
            {
                // Index 0 is appended as the main module and every later one as an additional
                // module.
                arranger.AppendModuleConfiguration(modules[index], index > 0);
            }

            return arranger;
        }
    }

    /// <summary>
    /// This ties HostFixture to the "Host" collection, so xUnit creates one instance for all test
    /// classes in it.
    /// </summary>
    [CollectionDefinition("Host")]
    public sealed class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
