namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
    using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
    using torneTec.Veos.Common.Libraries.VeosTypes;

    /// <summary>
    /// Represents a message that indicates the start of the code generation process.
    /// </summary>
    public class CreatingCodeFilesMessage : RawBuilderMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CreatingCodeFilesMessage"/> class.
        /// </summary>
        /// <param name="outputDirectory">The path to the target directory.</param>
        public CreatingCodeFilesMessage(string outputDirectory)
            : base(Severity.Information)
        {
            this.DialogFormat = DialogFormat.Message;
            // Module numbers and name come from the controller component, as in every message this
            // component reports.
            this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
            this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
            this.ModuleName = CodeGenerationControllerComponent.ModuleName;
            this.MessageCode = 4;
            // The directory is passed through the file-information encoder rather than added as
            // plain text.
            this.AddParameter(MessageParameter.EncodeFileInformation(outputDirectory));
        }
    }
}
