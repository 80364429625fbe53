// Stand-in for the ECU configuration base services: module configurations and their definition references.
namespace torneTec.CmnEcuConfigBaseServices
{
    using System;
    using System.Collections.Generic;

    public interface IModule
    {
        string DefinitionReference { get; }

        string GetName();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefinitionRefAttribute : Attribute
    {
        public DefinitionRefAttribute(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>A plain module configuration: its type's definition reference, a name and named parameter values.</summary>
    public class ModuleConfiguration : IModule
    {
        public ModuleConfiguration()
        {
            this.Parameters = new Dictionary<string, string>();
        }

        public string Name { get; set; }

        public IDictionary<string, string> Parameters { get; private set; }

        public string DefinitionReference
        {
            get { return DefinitionReferenceOf(this.GetType()); }
        }

        /// <summary>Gets the definition reference that a module configuration type declares with its [DefinitionRef].</summary>
        public static string DefinitionReferenceOf(Type moduleConfigurationType)
        {
            var definitionRef = (DefinitionRefAttribute)Attribute.GetCustomAttribute(moduleConfigurationType, typeof(DefinitionRefAttribute));
            return definitionRef == null ? null : definitionRef.Text;
        }

        public string GetName()
        {
            return this.Name;
        }
    }
}
