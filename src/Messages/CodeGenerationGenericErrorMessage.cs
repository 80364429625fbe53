namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that a generic exception was thrown during
    /// the code generation process.
    /// </summary>
    public class CodeGenerationGenericErrorMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationGenericErrorMessage"/> class.
        /// </summary>
        /// <param name="errorMessage">A message describing the error.</param>
        public CodeGenerationGenericErrorMessage(string errorMessage)
            : base(Severity.Error)
        {
            // Error severity with a plain message format and code 8. The module identity comes
            // from CodeGenerationControllerComponent. The given error text is passed on unchanged
            // as the only parameter.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 8;
            this.AddParameter(errorMessage);
        }
    }
}
