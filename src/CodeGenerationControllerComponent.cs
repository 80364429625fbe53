/*
 * Holds one shared CodeGenerationControllerPart in a static field, guarded by SyncRoot, so static
 * callers such as CodeGenerationArranger can reach it through CodeGenerationControllerInstance.
 * CreateParts builds the part, ConnectRequiredInternal then gives it the
 * IVariableDescriptionHandler, and StartupCompletedImpl starts it. ConnectRequiredInternal and
 * StartupCompletedImpl both use the field, so they rely on CreateParts having run first. Any
 * exception during startup is reported as a plugin loader error message and is not rethrown.
 */
using System;

using torneTec.Veos.Common.Components.CodeGenerationController.Internal;
using torneTec.Veos.Common.Components.CodeGenerationController.Messages;
using torneTec.Veos.Common.Libraries.BuilderCore;
using torneTec.Veos.Common.Libraries.VeosCore;
using torneTec.Veos.Common.Libraries.VeosCore.ComponentFoundation;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Components
{
    [MultiPortProvider(typeof(ICodeGenerationController))]
    [MultiPortConsumer(typeof(IVariableDescriptionHandler))]
    public class CodeGenerationControllerComponent : ComponentBase
    {
        #region Constant, Static & ReadOnly fields

        internal const string ModuleName = "CodeGenerationController";

        internal const int MainModuleNumber = 99;

        internal const int SubModuleNumber = 1300;

        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Static, so it is shared by every instance of the component; each call to CreateParts
        /// replaces the part stored here.
        /// </summary>
        private static CodeGenerationControllerPart codeGenerationControllerPart;

        #endregion

        #region Properties

        internal static CodeGenerationControllerPart CodeGenerationControllerInstance
        {
            get
            {
                lock (SyncRoot)
                {
                    return codeGenerationControllerPart;
                }
            }
        }

        #endregion

        #region Public methods

        internal static void HandlePluginInstantiationError(Exception e)
        {
            // The message is always submitted through the normal path; when the builder's
            // forwarding is suppressed, a second copy goes straight to OffSimMessageForwarder.
            new PluginLoaderErrorMessage().Submit();

            if (BuilderCore.Default.MessageForwarder.SuppressMessageForwarding)
            {
                OffSimMessageForwarder.Submit(new PluginLoaderErrorMessage(), default(OffSimMessageType));
            }
        }

        #endregion

        #region Non-Public methods

        protected override void ConnectRequiredInternal()
        {
            lock (SyncRoot)
            {
                // Throws NullReferenceException if CreateParts has not stored a part yet.
                codeGenerationControllerPart.RpVariableDescriptionHandler =
                    ComponentContainer.Default.GetProvidedComponentPart<IVariableDescriptionHandler>(false);
            }
        }

        protected override void CreateParts()
        {
            lock (SyncRoot)
            {
                codeGenerationControllerPart = this.CreateIncludedComponentPart<CodeGenerationControllerPart>();
            }
        }

        protected override void StartupCompletedImpl()
        {
            try
            {
                // The base startup runs before the part starts; a failure in either one is caught
                // below and reported.
                base.StartupCompletedImpl();
                codeGenerationControllerPart.StartImplementation();
            }
            catch (Exception e)
            {
                HandlePluginInstantiationError(e);
            }
        }

        #endregion
    }
}
