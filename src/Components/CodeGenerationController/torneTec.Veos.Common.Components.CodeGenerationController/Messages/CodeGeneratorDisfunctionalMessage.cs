namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that a code generator is disfunctional and therefor cannot be used during the code generation.
    /// </summary>
    public class CodeGeneratorDisfunctionalMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGeneratorDisfunctionalMessage"/> class.
        /// </summary>
        /// <param name="definitionReference">The definition reference the code generator is defined for.</param>
        public CodeGeneratorDisfunctionalMessage(string definitionReference)
            : base(Severity.Warning)
        {
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = 99;
            this.SubModuleNumber = 1300;
            this.ModuleName = "CodeGenerationController";
            this.MessageCode = 12;
            this.AddParameter(definitionReference);
        }
    }
}
