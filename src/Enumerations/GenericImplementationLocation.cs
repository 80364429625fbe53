namespace torneTec.Veos.Common.Components.CodeGenerationController.Enumerations
{
    /// <summary>
    /// Tells where the generic implementation of the generated code is located.
    /// </summary>
    public enum GenericImplementationLocation
    {
        /// <summary>
        /// The generic implementation is fully provided outside of the generated code.
        /// </summary>
        Full,

        /// <summary>
        /// The code generators copy their generic files beside the generated code.
        /// </summary>
        Partial
    }
}
