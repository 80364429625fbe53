namespace torneTec.Veos.Common.Components.CodeGenerationController.Messages
{
  using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
  using torneTec.Veos.Common.Libraries.VeosTypes;

  public class MulitpleModuleConfigurationsFoundMessage : RawBuilderMessage
  {
    public MulitpleModuleConfigurationsFoundMessage(string definitionReference)
      : base(Severity.Error)
    {
      this.DialogFormat = DialogFormat.FormattedDialog;

      this.MainModuleNumber = 99;
      this.SubModuleNumber = 1300;
      this.ModuleName = "CodeGenerationController";
      this.MessageCode = 12;
      this.AddParameter(definitionReference);
    }
  }
}
