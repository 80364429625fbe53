// Stand-in for the builder host framework: generated code files and variable description files.
namespace torneTec.Veos.Common.Libraries.BuilderTypes
{
    public enum CodeFileType
    {
        Source,
        Header
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.IO
{
    using System.Collections.Generic;

    /// <summary>The full paths of generated source and header files.</summary>
    public interface ICodeFileCollection : IEnumerable<string>
    {
        IEnumerable<string> GetFiles(CodeFileType fileType);
    }

    public interface IVariableDescriptionFileDescriptor
    {
        string FullPath { get; }

        bool Exists { get; }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using torneTec.Veos.Common.Libraries.BuilderTypes;
    using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

    public class CodeFileCollection : ICodeFileCollection
    {
        private readonly List<KeyValuePair<string, CodeFileType>> files = new List<KeyValuePair<string, CodeFileType>>();

        public void Add(string fullPath, CodeFileType fileType)
        {
            this.files.Add(new KeyValuePair<string, CodeFileType>(fullPath, fileType));
        }

        public IEnumerable<string> GetFiles(CodeFileType fileType)
        {
            return this.files.Where(file => file.Value == fileType).Select(file => file.Key).ToArray();
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.files.Select(file => file.Key).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class VariableDescriptionFileDescriptor : IVariableDescriptionFileDescriptor
    {
        public VariableDescriptionFileDescriptor(string fileName, string directory)
        {
            this.FullPath = Path.Combine(Path.GetFullPath(directory), fileName);
        }

        public string FullPath { get; private set; }

        public bool Exists
        {
            get { return File.Exists(this.FullPath); }
        }
    }
}
