namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that the generation has been successfully completed.
    /// </summary>
    public class CodeGenerationFinishedMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationFinishedMessage"/> class.
        /// </summary>
        public CodeGenerationFinishedMessage()
            : base(Severity.Information)
        {
            // Information severity, plain message format. The module identity comes from
            // CodeGenerationControllerComponent. MessageCode 7 identifies this message.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 7;
        }
    }
}
