namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates that the code generator will collect the results once it is finished.
    /// Therefor no further messages with results should be sent during the code generation process.
    /// </summary>
    public class CollectingResultsMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectingResultsMessage"/> class.
        /// </summary>
        public CollectingResultsMessage()
            : base(Severity.Information)
        {
            // Information severity, plain message format. The module identity comes from
            // CodeGenerationControllerComponent. MessageCode 9 identifies this message, and it
            // takes no parameters.
            this.DialogFormat = DialogFormat.Message;
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 9;
        }
    }
}
