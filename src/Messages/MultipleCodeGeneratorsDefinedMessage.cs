namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents an error message that signals non-unique defined BSW module code generators.
    /// </summary>
    public class MultipleCodeGeneratorsDefinedMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleCodeGeneratorsDefinedMessage"/> class.
        /// </summary>
        /// <param name="definitionReference">The definition reference the code generator is defined for.</param>
        public MultipleCodeGeneratorsDefinedMessage(string definitionReference)
            : base(Severity.Error)
        {
            // Unlike the other error messages of this component, which use a formatted dialog,
            // this one sets the plain message format.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 11;
            // The definition reference goes in unencoded, as the only parameter.
            this.AddParameter(definitionReference);
        }
    }
}
