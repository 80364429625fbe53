/*
 * Builds an error-severity builder message with code 23 for the code generation controller module,
 * carrying one definition reference and shown as a formatted dialog.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class CodeGeneratorDisfunctionalMessage : RawBuilderMessage
  {
    public CodeGeneratorDisfunctionalMessage(string definitionReference)
      : base(Severity.Error)
    {
      this.DialogFormat = DialogFormat.FormattedDialog;

      this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
      this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
      this.ModuleName = CodeGenerationControllerComponent.ModuleName;
      this.MessageCode = 23;
      // The reference is added as a raw string, while the path parameters in sibling messages go
      // through MessageParameter encoding helpers first.
      this.AddParameter(definitionReference);
    }
  }
}
