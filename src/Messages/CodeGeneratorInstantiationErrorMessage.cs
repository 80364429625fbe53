namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that an exception occurred during instantiation of a code generator plug-in.
    /// </summary>
    public class CodeGeneratorInstantiationErrorMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGeneratorInstantiationErrorMessage"/> class.
        /// </summary>
        /// <param name="bswModuleName">The name of the BSW module.</param>
        public CodeGeneratorInstantiationErrorMessage(string bswModuleName)
            : base(Severity.Error)
        {
            // Error severity with a plain message format and code 10. The module identity comes
            // from CodeGenerationControllerComponent. The BSW module name is passed as the only
            // parameter.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 10;
            this.AddParameter(bswModuleName);
        }
    }
}
