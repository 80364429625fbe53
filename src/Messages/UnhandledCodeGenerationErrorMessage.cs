/*
 * Builds an error-severity builder message with code 16 for the code generation controller module,
 * carrying exception details as its one parameter in a formatted dialog.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class UnhandledCodeGenerationErrorMessage : RawBuilderMessage
  {
    public UnhandledCodeGenerationErrorMessage(string exceptionDetails)
      : base(Severity.Error)
    {
      this.DialogFormat = DialogFormat.FormattedDialog;

      this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
      this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
      this.ModuleName = CodeGenerationControllerComponent.ModuleName;
      this.MessageCode = 16;
      // The details string is added exactly as given, with no MessageParameter encoding helper
      // applied.
      this.AddParameter(exceptionDetails);
    }
  }
}
