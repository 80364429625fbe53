namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class CodeGenerationFinishedWithErrorsMessage : RawBuilderMessage
  {
    public CodeGenerationFinishedWithErrorsMessage()
      : base(Severity.Error)
    {
      this.DialogFormat = DialogFormat.FormattedDialog;

      this.MainModuleNumber = 99;
      this.SubModuleNumber = 1300;
      this.ModuleName = "CodeGenerationController";
      this.MessageCode = 17;
    }
  }
}
