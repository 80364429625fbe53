/*
 * These tests drive the code generation controller through the shared host fixture, so the
 * controller, its loaded plug-in and the message forwarder's growing message list carry over from
 * test to test. Each test builds an arranger from module configurations and runs
 * StartCodeGeneration into a fresh temporary directory. It then checks the generated files, the
 * ASAP2 variable description and the types of the messages submitted during the call. Failure
 * cases expect the controller's exception together with the message type it reported.
 */
namespace torneTec.Veos.Common.Components.CodeGenerationController.Tests
{
    using System.IO;
    using System.Linq;
    using torneTec.Veos.Common.Components.CodeGenerationController.Enumerations;
    using torneTec.Veos.Common.Components.CodeGenerationController.Exceptions;
    using torneTec.Veos.Common.Libraries.BuilderTypes.Topology;
    using torneTec.Veos.Common.Libraries.VeosTypes;
    using Xunit;

    /// <summary>
    /// Joining the Host collection gives every class in it the one HostFixture, and xUnit runs the
    /// classes of one collection one after another; this matters because
    /// ResetCodeGeneratorsKeepsThePluginsWorking moves the plug-in file away and resets the shared
    /// controller.
    /// </summary>
    [Collection("Host")]
    public class CodeGenerationControllerTests
    {
        private readonly HostFixture host;

        public CodeGenerationControllerTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void StartupSupportsTheDefinitionsOfThePlugin()
        {
            // Sorting makes the comparison independent of the order in which the controller
            // returns the references.
            Assert.Equal(
                new[] { "/AUTOSAR/EcucDefs/Com", "/AUTOSAR/EcucDefs/Det", "/AUTOSAR/EcucDefs/EcuC" },
                this.host.Controller.GetSupportedDefinitionReferences().OrderBy(reference => reference));
            Assert.DoesNotContain("PluginLoaderErrorMessage", this.host.StartupMessages);
        }

        [Fact]
        public void RunGeneratesCodeFilesAndVariableDescription()
        {
            // The fixture appends the first module with false and the others with true, so ComMain
            // is the main module and its two parameters feed the generated code.
            var arranger = this.host.Arranger(
                this.host.Module("Com", "ComMain", "TxPeriod=10", "RxTimeout=50"),
                this.host.Module("EcuC", "EcuCMain"),
                this.host.Module("Det", "DetMain"));
            var outputDirectory = HostFixture.NewOutputDirectory();
            IGenerationResult result = null;
            // Only messages submitted during StartCodeGeneration are collected; Single also fails
            // the test unless exactly one result comes back.
            var messages = HostFixture.MessageTypesDuring(() => result = arranger.StartCodeGeneration(outputDirectory).Single());

            // The files are joined so that the checks do not depend on which file holds each line.
            var code = string.Concat(result.CodeFiles.Select(File.ReadAllText));
            Assert.Contains("const long ComMain_TxPeriod = 10;", code);
            Assert.Contains("#define ComMain_RxTimeout_Value 50", code);
            Assert.Contains("\"EcuCMain\"", code);
            Assert.Contains("\"DetMain\"", code);
            // Deleting the output directory makes VariableDescriptionFile throw; the directory
            // recreated next is empty, so the following read can only succeed if accessing the
            // property writes the file again.
            Directory.Delete(outputDirectory, true);
            Assert.Throws<CodeGenerationControllerException>(() => result.VariableDescriptionFile);
            Directory.CreateDirectory(outputDirectory);
            var a2l = File.ReadAllText(result.VariableDescriptionFile.FullPath);
            // The file takes its name from the main module configuration, not from the definition.
            Assert.Equal("ComMain.a2l", Path.GetFileName(result.VariableDescriptionFile.FullPath));
            // Splitting on the tag gives one more piece than there are tags: two MEASUREMENT
            // blocks, one per ComMain parameter, give three pieces, and 3 - 1 = 2.
            Assert.Equal(2, a2l.Split("/begin MEASUREMENT").Length - 1);
            var ifData = result.UpdateResultingVariableDescriptionFile("UserDefIF_DATA");
            Assert.Contains("/begin IF_DATA COM ComMain", ifData);
            // Trimming drops surrounding line breaks, so this shows that the section returned on
            // request matches the text already written into the file.
            Assert.Contains(ifData.Trim(), a2l);
            Assert.Throws<CodeGenerationControllerException>(() => result.UpdateResultingVariableDescriptionFile("NoSuchSection"));
            // Started and finished messages bracket everything else submitted during the run.
            Assert.Equal("CodeGenerationStartedMessage", messages.First());
            Assert.Equal("CodeGenerationFinishedMessage", messages.Last());
        }

        [Fact]
        public void PartialGenericImplementationAddsGenericHeader()
        {
            var arranger = this.host.Arranger(this.host.Module("Com", "ComMain", "TxPeriod=10"), this.host.Module("EcuC", "EcuCMain"));
            // The setting must be made before StartCodeGeneration; it adds Com_Generic.h to the
            // code files.
            arranger.GenericImplementationBehaviorSetting = GenericImplementationLocation.Partial;

            var codeFiles = arranger.StartCodeGeneration(HostFixture.NewOutputDirectory()).Single().CodeFiles;

            Assert.Contains("Com_Generic.h", codeFiles.Select(Path.GetFileName));
        }

        [Fact]
        public void UpdateMetaModelHandsTheVpuToTheGenerator()
        {
            var arranger = this.host.Arranger(this.host.Module("Com", "ComMain", "TxPeriod=10"), this.host.Module("EcuC", "EcuCMain"));
            var job = arranger.CodeGenerationJobs.Single();
            Assert.True(job.MetaModelUpdateSupported);
            // The meta model is updated on the job before the run, so the VPU name is in the
            // header when it is generated.
            job.UpdateMetaModel(new VpuTopology("VpuOne"));

            // Only the first header is read, so the test relies on the define being in that file.
            var header = arranger.StartCodeGeneration(HostFixture.NewOutputDirectory()).Single().CodeFiles.First(file => file.EndsWith(".h"));

            Assert.Contains("#define COM_VPU_NAME \"VpuOne\"", File.ReadAllText(header));
        }

        [Fact]
        public void RemoveModuleConfigurationDropsTheJobsOfTheModule()
        {
            var com = this.host.Module("Com", "ComMain");
            var ecuC = this.host.Module("EcuC", "EcuCMain");
            var arranger = this.host.Arranger(com, ecuC);
            // Removing the main module drops all of its jobs, but EcuCMain stays in the
            // configuration list.
            arranger.RemoveModuleConfiguration(com, false);
            Assert.Empty(arranger.CodeGenerationJobs);
            Assert.Equal(new[] { ecuC }, arranger.ModuleConfigurations);

            arranger = this.host.Arranger(com, ecuC);
            arranger.RemoveModuleConfiguration(ecuC, false);
            // Removing EcuCMain with false leaves the job in place, while appending it as an
            // additional module and then removing it with true leaves no job.
            Assert.Single(arranger.CodeGenerationJobs);
            arranger.AppendModuleConfiguration(ecuC, true);
            arranger.RemoveModuleConfiguration(ecuC, true);
            Assert.Empty(arranger.CodeGenerationJobs);
        }

        [Fact]
        public void ResetCodeGeneratorsKeepsThePluginsWorking()
        {
            var plugin = Path.Combine(System.AppContext.BaseDirectory, "Plugins", "torneTec.Veos.Stubs.CodeGenerators.dll");
            // Moving the plug-in away and then resetting should leave the controller with no
            // definitions.
            File.Move(plugin, plugin + ".off");
            try
            {
                this.host.Controller.ResetCodeGenerators();
                Assert.Empty(this.host.Controller.GetSupportedDefinitionReferences());
            }
            finally
            {
                // Restoring and resetting in finally brings the plug-in back even when an
                // assertion fails, so the tests that follow still find the three definitions.
                File.Move(plugin + ".off", plugin);
                this.host.Controller.ResetCodeGenerators();
            }

            Assert.Equal(3, this.host.Controller.GetSupportedDefinitionReferences().Length);
            var arranger = this.host.Arranger(this.host.Module("Com", "ComMain", "TxPeriod=10"), this.host.Module("EcuC", "EcuCMain"));
            // Com and EcuC with the default generic implementation setting give two code files.
            Assert.Equal(2, arranger.StartCodeGeneration(HostFixture.NewOutputDirectory()).Single().CodeFiles.Count());
        }

        [Fact]
        public void ModuleWithoutParametersExportsEmptyVariableDescription()
        {
            // ComEmpty has no parameters, so the file gets its MODULE block but no MEASUREMENT at
            // all.
            var arranger = this.host.Arranger(this.host.Module("Com", "ComEmpty"), this.host.Module("EcuC", "EcuCMain"));

            var result = arranger.StartCodeGeneration(HostFixture.NewOutputDirectory()).Single();

            var a2l = File.ReadAllText(result.VariableDescriptionFile.FullPath);
            Assert.Contains("/begin MODULE ComEmpty", a2l);
            Assert.DoesNotContain("MEASUREMENT", a2l);
        }

        [Fact]
        public void ConfigurationErrorsAreReportedAndStopTheRun()
        {
            var ecuC = this.host.Module("EcuC", "EcuCMain");
            var arranger = this.host.Arranger();
            // EcuC appended with false as the only, main module is refused when it is appended,
            // before any run.
            Assert.Contains("UnsupportedModuleConfigurationMessage", MessageTypesOfFailure(() => arranger.AppendModuleConfiguration(ecuC, false)));

            arranger = this.host.Arranger(this.host.Module("Com", "ComMain"));
            // A Com main module without an EcuC configuration fails only when generation starts.
            Assert.Contains("RequiredModuleConfigurationNotFoundMessage", MessageTypesOfFailure(() => arranger.StartCodeGeneration(HostFixture.NewOutputDirectory())));

            arranger = this.host.Arranger(this.host.Module("Com", "ComMain"), this.host.Module("Com", "ComOther"), ecuC);
            // Two Com configurations in one arranger fail as well, even with EcuC present.
            Assert.Contains("MulitpleModuleConfigurationsFoundMessage", MessageTypesOfFailure(() => arranger.StartCodeGeneration(HostFixture.NewOutputDirectory())));

            var outputDirectory = HostFixture.NewOutputDirectory();
            // The value ten is not a number, so verification fails.
            arranger = this.host.Arranger(this.host.Module("Com", "ComMain", "TxPeriod=ten"), ecuC);
            Assert.Contains("ConfigurationVerificationMessage", MessageTypesOfFailure(() => arranger.StartCodeGeneration(outputDirectory)));
            Assert.Equal(Severity.Error, Libraries.BuilderCore.BuilderCore.Default.MessageForwarder.Messages.Last().Severity);
            // Directory.GetFiles throws for a missing directory, so this relies on the run having
            // created the directory and written nothing into it before it stopped.
            Assert.Empty(Directory.GetFiles(outputDirectory));

            arranger = this.host.Arranger(this.host.Module("Com", "ComMain"), ecuC);
            // An empty target directory fails with a directory access message instead of writing
            // anywhere.
            Assert.Contains("TargetDirectoryAccessFailedMessage", MessageTypesOfFailure(() => arranger.StartCodeGeneration(string.Empty)));
        }

        /// <summary>Asserts that the action fails with the controller's exception and returns the messages it submitted.</summary>
        private static string[] MessageTypesOfFailure(System.Action action)
        {
            // Assert.Throws fails the test if the action returns normally; the exception it
            // returns is discarded, and only the names of the message types submitted meanwhile
            // are kept.
            return HostFixture.MessageTypesDuring(() => Assert.Throws<CodeGenerationControllerException>(action));
        }
    }
}
