namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that the generation controller started to import variable descriptions of BSW modules.
    /// </summary>
    public class ImportingVariableDescriptionsMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportingVariableDescriptionsMessage"/> class.
        /// </summary>
        public ImportingVariableDescriptionsMessage()
            : base(Severity.Information)
        {
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            // This class differs from the export message only in this value, so the two must never
            // share a code.
            this.MessageCode = 5;
        }
    }
}
