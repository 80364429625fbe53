namespace torneTec.Veos.Common.Components.CodeGenerationController.Exceptions
{
    using System;

    /// <summary>
    /// Represents an error that the code generation controller reports to its callers.
    /// </summary>
    public class CodeGenerationControllerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationControllerException"/> class.
        /// </summary>
        /// <param name="message">A message describing the error.</param>
        public CodeGenerationControllerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeGenerationControllerException"/> class.
        /// </summary>
        /// <param name="message">A message describing the error.</param>
        /// <param name="innerException">The exception that caused the error.</param>
        public CodeGenerationControllerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
