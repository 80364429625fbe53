// Stand-in for the module configuration types of a code generator plug-in (Com, its required EcuC and its optional Det).
namespace torneTec.Veos.Stubs.CodeGenerators
{
    using torneTec.CmnEcuConfigBaseServices;

    [DefinitionRef("/AUTOSAR/EcucDefs/Com")]
    public class ComModuleConfiguration : ModuleConfiguration
    {
    }

    [DefinitionRef("/AUTOSAR/EcucDefs/EcuC")]
    public class EcuCModuleConfiguration : ModuleConfiguration
    {
    }

    [DefinitionRef("/AUTOSAR/EcucDefs/Det")]
    public class DetModuleConfiguration : ModuleConfiguration
    {
    }
}
