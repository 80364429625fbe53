// Stand-in for the builder host framework: the variable description tree of descriptors and groups.
namespace torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription
{
    using System.Collections.Generic;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;

    public interface IVariableDescriptor
    {
        string Name { get; }

        /// <summary>Gets the ASAP2 data type, e.g. SLONG.</summary>
        string DataType { get; }
    }

    public interface IVariableDescriptorGroup
    {
        string Name { get; }

        IEnumerable<IVariableDescriptor> Variables { get; }

        IEnumerable<IVariableDescriptorGroup> Groups { get; }
    }

    public interface IVariableDescription
    {
        ITargetPlatform TargetPlatform { get; }

        IEnumerable<IVariableDescriptor> Variables { get; }

        IEnumerable<IVariableDescriptorGroup> Groups { get; }

        void AddVariableDescriptor(IVariableDescriptor variableDescriptor);

        void RemoveVariableDescriptor(IVariableDescriptor variableDescriptor);

        void AddVariableDescriptorGroup(IVariableDescriptorGroup group);

        void RemoveVariableDescriptorGroup(IVariableDescriptorGroup group);
    }

    /// <summary>Supplies the text of the custom sections of an ASAP2 (A2L) file.</summary>
    public interface IAsapMcd2McUpdater
    {
        string CreateIfDataSection();

        string CreateA2MlSection();

        string CreateMemorySegments();
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore.VariableDescription
{
    using System.Collections.Generic;
    using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
    using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

    public class VariableDescriptor : IVariableDescriptor
    {
        public VariableDescriptor(string name, string dataType)
        {
            this.Name = name;
            this.DataType = dataType;
        }

        public string Name { get; private set; }

        public string DataType { get; private set; }
    }

    public class VariableDescriptorGroup : IVariableDescriptorGroup
    {
        private readonly List<IVariableDescriptor> variables = new List<IVariableDescriptor>();
        private readonly List<IVariableDescriptorGroup> groups = new List<IVariableDescriptorGroup>();

        public VariableDescriptorGroup(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public IEnumerable<IVariableDescriptor> Variables
        {
            get { return this.variables.ToArray(); }
        }

        public IEnumerable<IVariableDescriptorGroup> Groups
        {
            get { return this.groups.ToArray(); }
        }

        public void AddVariableDescriptor(IVariableDescriptor variableDescriptor)
        {
            this.variables.Add(variableDescriptor);
        }

        public void RemoveVariableDescriptor(IVariableDescriptor variableDescriptor)
        {
            this.variables.Remove(variableDescriptor);
        }

        public void AddVariableDescriptorGroup(IVariableDescriptorGroup group)
        {
            this.groups.Add(group);
        }

        public void RemoveVariableDescriptorGroup(IVariableDescriptorGroup group)
        {
            this.groups.Remove(group);
        }
    }

    /// <summary>The root of a variable description tree, for one target platform.</summary>
    public class VariableDescription : VariableDescriptorGroup, IVariableDescription
    {
        public VariableDescription(ITargetPlatform targetPlatform)
            : base(targetPlatform.Name)
        {
            this.TargetPlatform = targetPlatform;
        }

        public ITargetPlatform TargetPlatform { get; private set; }
    }
}
