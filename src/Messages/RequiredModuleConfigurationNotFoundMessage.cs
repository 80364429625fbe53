/*
 * Builds an error-severity builder message with code 13 for the code generation controller module,
 * carrying two definition references as parameters in a formatted dialog.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class RequiredModuleConfigurationNotFoundMessage : RawBuilderMessage
  {
    public RequiredModuleConfigurationNotFoundMessage(string definitionReference, string requiredDefinitionReference)
      : base(Severity.Error)
    {
      this.DialogFormat = DialogFormat.FormattedDialog;

      this.MainModuleNumber = CodeGenerationControllerComponent.MainModuleNumber;
      this.SubModuleNumber = CodeGenerationControllerComponent.SubModuleNumber;
      this.ModuleName = CodeGenerationControllerComponent.ModuleName;
      this.MessageCode = 13;

      // The order of these two calls fixes the parameter positions: definitionReference is first
      // and requiredDefinitionReference is second, so swapping the calls would swap their places.
      this.AddParameter(definitionReference);
      this.AddParameter(requiredDefinitionReference);
    }
  }
}
