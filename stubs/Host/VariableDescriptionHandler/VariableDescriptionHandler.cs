// Stand-in for the host product's variable description handler component: writes plain ASAP2 (A2L) files.
namespace torneTec.Veos.Common.Components
{
    using torneTec.Veos.Common.Components.VariableDescriptionHandler;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;

    public interface IVariableDescriptionHandler
    {
        IVariableDescriptionWriter CreateVariableDescriptionWriter(VariableDescriptionType descriptionType, ITargetPlatform targetPlatform);
    }

    [MultiPortProvider(typeof(IVariableDescriptionHandler))]
    public class VariableDescriptionHandlerComponent : ComponentBase
    {
        protected internal override void CreateParts()
        {
            this.CreateIncludedComponentPart<VariableDescriptionHandlerPart>();
        }
    }
}

namespace torneTec.Veos.Common.Components.VariableDescriptionHandler
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

    public enum VariableDescriptionType
    {
        Asap2
    }

    public enum CustomVariableSection
    {
        UserDefIF_DATA,
        UserDefA2ML,
        UserDefMemorySegment
    }

    public class VariableDescriptionHandlerException : Exception
    {
        public VariableDescriptionHandlerException(string message)
            : base(message)
        {
        }
    }

    public interface IVariableDescriptionWriter
    {
        /// <summary>Raised for each custom section of the file; each subscriber returns its text for it.</summary>
        event Func<CustomVariableSection, string> AddCustomVariableSection;

        IVariableDescription VariableDescriptionTree { get; }

        void CreateResult(string path);
    }

    internal class VariableDescriptionHandlerPart : IVariableDescriptionHandler
    {
        public IVariableDescriptionWriter CreateVariableDescriptionWriter(VariableDescriptionType descriptionType, ITargetPlatform targetPlatform)
        {
            if (descriptionType != VariableDescriptionType.Asap2)
            {
                throw new VariableDescriptionHandlerException("Unsupported variable description type: " + descriptionType);
            }

            return new Asap2Writer(targetPlatform);
        }
    }

    internal class Asap2Writer : IVariableDescriptionWriter
    {
        public Asap2Writer(ITargetPlatform targetPlatform)
        {
            this.VariableDescriptionTree = new VariableDescription(targetPlatform);
        }

        public event Func<CustomVariableSection, string> AddCustomVariableSection;

        public IVariableDescription VariableDescriptionTree { get; private set; }

        public void CreateResult(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new VariableDescriptionHandlerException("No path given for the variable description file.");
            }

            var name = Path.GetFileNameWithoutExtension(path);
            var a2l = new StringBuilder();
            a2l.AppendLine("ASAP2_VERSION 1 71");
            a2l.AppendLine("/begin PROJECT " + name + " \"\"");
            a2l.AppendLine("/begin MODULE " + name + " \"\"");
            a2l.Append(this.CustomSection(CustomVariableSection.UserDefA2ML));
            a2l.Append(this.CustomSection(CustomVariableSection.UserDefIF_DATA));
            a2l.AppendLine("/begin MOD_PAR \"\"");
            a2l.Append(this.CustomSection(CustomVariableSection.UserDefMemorySegment));
            a2l.AppendLine("/end MOD_PAR");
            WriteVariables(a2l, this.VariableDescriptionTree.Variables, this.VariableDescriptionTree.Groups);
            a2l.AppendLine("/end MODULE");
            a2l.AppendLine("/end PROJECT");
            File.WriteAllText(path, a2l.ToString());
        }

        private static void WriteVariables(StringBuilder a2l, IEnumerable<IVariableDescriptor> variables, IEnumerable<IVariableDescriptorGroup> groups)
        {
            foreach (var variable in variables)
            {
                a2l.AppendLine("/begin MEASUREMENT " + variable.Name + " \"\" " + variable.DataType + " NO_COMPU_METHOD 0 0 0 0");
                a2l.AppendLine("/end MEASUREMENT");
            }

            foreach (var group in groups)
            {
                WriteVariables(a2l, group.Variables, group.Groups);
                a2l.AppendLine("/begin GROUP " + group.Name + " \"\"");
                a2l.AppendLine("/begin REF_MEASUREMENT " + string.Join(" ", group.Variables.Select(variable => variable.Name)) + " /end REF_MEASUREMENT");
                if (group.Groups.Any())
                {
                    a2l.AppendLine("/begin SUB_GROUP " + string.Join(" ", group.Groups.Select(subGroup => subGroup.Name)) + " /end SUB_GROUP");
                }

                a2l.AppendLine("/end GROUP");
            }
        }

        private string CustomSection(CustomVariableSection section)
        {
            var subscribers = this.AddCustomVariableSection;
            if (subscribers == null)
            {
                return string.Empty;
            }

            return string.Concat(subscribers.GetInvocationList().Cast<Func<CustomVariableSection, string>>().Select(subscriber => subscriber(section)));
        }
    }
}
