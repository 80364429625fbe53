namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that the code generation configuration verification
    /// has been started.
    /// </summary>
    public class ConfigurationVerificationMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationVerificationMessage"/> class.
        /// </summary>
        public ConfigurationVerificationMessage()
            : base(Severity.Information)
        {
            // Information severity, plain message format. The module identity comes from
            // CodeGenerationControllerComponent. MessageCode 3 identifies this message.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 3;
        }
    }
}
