namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that the generation process has been started.
    /// </summary>
    public class CodeGenerationStartedMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationStartedMessage"/> class.
        /// </summary>
        public CodeGenerationStartedMessage()
            : base(Severity.Information)
        {
            // Information severity, plain message format. The module identity comes from
            // CodeGenerationControllerComponent. MessageCode 1 identifies this message.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 1;
        }
    }
}
