namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that the generation controller started to export the variable descriptions of BSW modules.
    /// </summary>
    public class ExportingVariableDescriptionsMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportingVariableDescriptionsMessage"/> class.
        /// </summary>
        public ExportingVariableDescriptionsMessage()
            : base(Severity.Information)
        {
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            // Each message of this component sets its own code, here 6 and 5 for the import
            // message, so a new message needs one not yet used.
            this.MessageCode = 6;
        }
    }
}
