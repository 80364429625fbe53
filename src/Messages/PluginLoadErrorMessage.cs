/*
 * Builds a builder message with code 18 for the code generation controller module, carrying
 * exception details as its single parameter.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class PluginLoadErrorMessage : RawBuilderMessage
  {
    /// <summary>
    /// Among the sibling messages, this is the only one with Fatal severity, and it uses the
    /// unformatted dialog instead of the formatted one.
    /// </summary>
    public PluginLoadErrorMessage(string exceptionDetails)
      : base(Severity.Fatal)
    {
      this.DialogFormat = DialogFormat.UnformattedDialog;

      this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
      this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
      this.ModuleName = CodeGenerationControllerComponent.ModuleName;
      this.MessageCode = 18;
      this.AddParameter(exceptionDetails);
    }
  }
}
