/*
 * Builds a builder message with code 21 for the code generation controller module, carrying an
 * assembly name as its single parameter.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class UnableToLoadAssemblyFileMessage : RawBuilderMessage
  {
    /// <summary>
    /// Severity is Unspecified rather than Error, the dialog is unformatted, and the name is passed
    /// through MessageParameter.EncodeFileInformation before it is added.
    /// </summary>
    public UnableToLoadAssemblyFileMessage(string assemblyName)
      : base(Severity.Unspecified)
    {
      this.DialogFormat = DialogFormat.UnformattedDialog;

      this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
      this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
      this.ModuleName = CodeGenerationControllerComponent.ModuleName;
      this.MessageCode = 21;
      this.AddParameter(MessageParameter.EncodeFileInformation(assemblyName));
    }
  }
}
