/*
 * Exposes CODESYS project data, IDE services and object access through the ICodesysHook interface
 * by forwarding each property and method to the static CodesysHelper class. Callers can then
 * depend on the interface rather than on the static helper. The class holds no fields, so every
 * instance shares whatever state CodesysHelper keeps. Getters ask the helper on each read and
 * cache nothing. An object fetched for modification goes back through CommitAndReleaseObject or
 * ReleaseObjectWithoutCommitting. Each subscribe or add method has a matching remove or
 * unsubscribe method that takes the same handler.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.InputAssistant;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.NavigatorControl;
using _3S.CoDeSys.VisualElem;

namespace CodesysHook
{
    /// <summary>
    /// With no constructor and no fields, instances can be created freely with new, and two
    /// instances behave identically because both reach the same static helper.
    /// </summary>
    public class CodesysHookImplementation : ICodesysHook
    {
        #region Project
        /// <summary>
        /// Read through to the helper on every access, so the value follows whatever the helper
        /// reports at that moment rather than what it reported when this object was created.
        /// </summary>
        public int PrimaryProjectHandle
        {
            get
            {
                return CodesysHelper.PrimaryProjectHandle;
            }
        }

        public Guid ActiveApplicationGuid
        {
            get
            {
                return CodesysHelper.ActiveApplicationGuid;
            }
        }

        public IInputAssistantService InputAssistantService
        {
            get
            {
                return CodesysHelper.InputAssistantService;
            }
        }

        public IInputAssistantCategory FunctionBlockAssistantCategory
        {
            get
            {
                return CodesysHelper.FunctionBlockAssistantCategory;
            }
        }

        public IInputAssistantCategory LibraryFunctionBlockAssistantCategory
        {
            get
            {
                return CodesysHelper.LibraryFunctionBlockAssistantCategory;
            }
        }

        /// <summary>
        /// Unlike most neighbouring getters, this one calls a helper method on each read; whether
        /// the same view instance comes back each time depends on the helper.
        /// </summary>
        public IStructuredView StructuredView
        {
            get
            {
                return CodesysHelper.GetStructuredView();
            }
        }

        /// <summary>
        /// No member of this class checks this flag before forwarding, so callers must test it
        /// themselves.
        /// </summary>
        public bool ProjectActive
        {
            get
            {
                return CodesysHelper.ProjectActive;
            }
        }

        public IMetaObjectStub OnlineDeviceStub
        {
            get
            {
                return CodesysHelper.OnlineDeviceStub;
            }
        }


        #endregion Project

        #region Services

        /// <summary>
        /// Like the other service getters, this is resolved through the helper on every read and is
        /// not stored in this class.
        /// </summary>
        public IConverterToIEC ConverterToIEC
        {
            get
            {
                return CodesysHelper.GetConverterToIEC();
            }
        }

        public IConverterFromIEC ConverterFromIEC
        {
            get
            {
                return CodesysHelper.GetConverterFromIEC();
            }
        }

        public ILibraryLoader LibraryLoader
        {
            get
            {
                return CodesysHelper.GetLibraryLoader();
            }
        }

        public INavigatorControl DevicesNavigatorControl
        {
            get
            {
                return CodesysHelper.GetDevicesNavigatorControl();
            }
        }

        public INavigatorControl PouNavigatorControl
        {
            get
            {
                return CodesysHelper.GetPouNavigatorControl();
            }
        }

        public IFrame9 Frame
        {
            get
            {
                return CodesysHelper.GetFrame();
            }
        }

        public IVisualElemCreatorFactory VisualElementFactory
        {
            get
            {
                return CodesysHelper.VisualElementCreatorFactory;
            }
        }

        public IDeviceRepository DeviceRepository
        {
            get
            {
                return CodesysHelper.GetDeviceRepositoryInstance();
            }
        }

        public IObjectManager ObjectManager
        {
            get
            {
                return CodesysHelper.ObjectManager;
            }
        }


        #endregion

        #region IMetaObject

        /// <summary>
        /// The flag picks the helper call: false goes to GetObjectToRead and true goes to
        /// GetObjectToModify. For example, GetObject(id, false) gives the same result as
        /// GetObjectToRead(id) below. GetObject(id, true) takes the modify path, and that object is
        /// later passed to CommitAndReleaseObject or ReleaseObjectWithoutCommitting.
        /// </summary>
        public IMetaObject GetObject(Guid identifier, bool modifiable)
        {
            if (!modifiable)
            {
                return CodesysHelper.GetObjectToRead(identifier);
            }
            else
            {
                return CodesysHelper.GetObjectToModify(identifier);
            }
        }

        /// <summary>
        /// Forwards the object unchanged to the helper's SaveObject; pass only an object obtained
        /// with modifiable set to true.
        /// </summary>
        public void CommitAndReleaseObject(IMetaObject metaObjectToSave)
        {
            CodesysHelper.SaveObject(metaObjectToSave);
        }

        /// <summary>
        /// This overload leaves the choice of project to the helper. The overload below names the
        /// project by handle, for example one taken from PrimaryProjectHandle or
        /// GetProjectHandleOfObject.
        /// </summary>
        public Guid[] GetAllObjects()
        {
            return CodesysHelper.GetAllObjects();
        }

        public Guid[] GetAllObjects(int projectHandle)
        {
            return CodesysHelper.GetAllObjects(projectHandle);
        }

        public Type GetObjectTypeFromProject(int projectHandle, Guid identifier)
        {
            return CodesysHelper.GetObjectTypeFromProject(projectHandle,identifier);
        }

        /// <summary>
        /// Makes the same helper call as the read-only branch of GetObject, offered without the
        /// flag.
        /// </summary>
        public IMetaObject GetObjectToRead(Guid identifier)
        {
            return CodesysHelper.GetObjectToRead(identifier);
        }

        /// <summary>
        /// Handles in the returned array can be fed to GetAllObjects(int), GetObjectTypeFromProject
        /// or GetProgrammersInProject.
        /// </summary>
        public int[] GetProjectHandleOfObject(string objectName)
        {
            return CodesysHelper.GetProjectHandleOfObject(objectName);
        }

        /// <summary>
        /// Use this instead of CommitAndReleaseObject when changes on a modifiable object are to be
        /// discarded; it forwards to the helper's ReleaseObject.
        /// </summary>
        public void ReleaseObjectWithoutCommitting(IMetaObject metaObjectToRelease)
        {
            CodesysHelper.ReleaseObject(metaObjectToRelease);
        }

        #endregion IMetaObject

        #region IGenericService

        /// <summary>
        /// The three alert methods differ only in which helper message call they reach. None of
        /// them returns a value, unlike AlertUserToPrompt.
        /// </summary>
        public void AlertUserToError(string errorMessage)
        {
            CodesysHelper.ErrorMessage(errorMessage);
        }

        public void AlertUserToWarning(string warningMessage)
        {
            CodesysHelper.WarningMessage(warningMessage);
        }

        public void AlertUserToInformation(string informationMessage)
        {
            CodesysHelper.InformationMessage(informationMessage);
        }

        /// <summary>
        /// The message, choice and defaultResult are passed through unchanged, and the helper's
        /// PromptResult is returned as is.
        /// </summary>
        public PromptResult AlertUserToPrompt(string message, PromptChoice choice, PromptResult defaultResult)
        {
            return CodesysHelper.Prompt(message, choice, defaultResult);
        }

        public IMetaObjectStub GetMetaObjectStub(Guid identifier)
        {
            return CodesysHelper.GetMetaObjectStub(identifier);
        }

        public IPreCompileContext[] GetLibraryContexts()
        {
            return CodesysHelper.GetAllLibraryContexts();
        }

        public ISignature[] FindSignaturesByName(Guid identifier, string name)
        {
            return CodesysHelper.FindSignaturesByName(identifier, name);
        }

        public IMetaObject[] GetAllProgrammers()
        {
            return CodesysHelper.GetAllProgrammers();
        }

        public IMetaObject[] GetProgrammersInProject(int projectHandle)
        {
            return CodesysHelper.GetProjectProgrammers(projectHandle);
        }

        public IProject GetProjectFromMetaObject(IMetaObject metaObject)
        {
            return CodesysHelper.GetProjectFromObject(metaObject);
        }

        public bool HasProjectFinishedLoading()
        {
            return CodesysHelper.HasProjectFinishedLoading();
        }

        /// <summary>
        /// Keep a reference to the handler registered here, because
        /// RemoveLazyLibraryLoadNotification expects a handler to take back out.
        /// </summary>
        public void LazyLibraryLoadFinishedNotification(EventHandler eventHandler)
        {
            CodesysHelper.LazyLibraryLoadNotification(eventHandler);
        }

        public void RemoveLazyLibraryLoadNotification(EventHandler eventHandler)
        {
            CodesysHelper.RemoveLazyLibraryLoadNotification(eventHandler);
        }

        public string GetIECLiteralValue(string valueInIECFormat)
        {
            return CodesysHelper.GetIECLiteralValue(valueInIECFormat);
        }

        public IScanner GetScannerForIdentifier(string name)
        {
            return CodesysHelper.GetScannerForIdentifier(name);
        }

        public IManagedLibraryManager CreateLibraryManager()
        {
            return CodesysHelper.CreateLibraryManager();
        }

        /// <summary>
        /// This registers the handler through the helper's ObjectModifiedEventSubscription;
        /// RemoveObjectModifiedEvent takes a handler to remove it again.
        /// </summary>
        public void ObjectModifiedEvent(ObjectModifiedEventHandler eventHandler)
        {
            CodesysHelper.ObjectModifiedEventSubscription(eventHandler );
        }

        public void RemoveObjectModifiedEvent(ObjectModifiedEventHandler eventHandler)
        {
            CodesysHelper.RemoveObjectModifiedEvent(eventHandler);
        }

        public IOnlineDevice GetOnlineDevice(Guid objectIdentifier)
        {
            return CodesysHelper.GetOnlineDevice(objectIdentifier);
        }

        /// <summary>
        /// The login and logout handlers travel together. RemoveLoginAndLogoutEvents takes both
        /// again, so keep references to both.
        /// </summary>
        public void SubscribeToLoginAndLogoutEvents(AfterDeviceLoginEventHandler loginEventHandler, AfterDeviceLogoutEventHandler logoutEventHandler)
        {
            CodesysHelper.SubscribeLoginAndLogoutEvents(loginEventHandler, logoutEventHandler);
        }

        public void RemoveLoginAndLogoutEvents(AfterDeviceLoginEventHandler loginEventHandler, AfterDeviceLogoutEventHandler logoutEventHandler)
        {
            CodesysHelper.RemoveLoginAndLogoutEvents(loginEventHandler, logoutEventHandler);
        }
        /// <summary>
        /// Subscribing and unsubscribing map to differently named helper calls:
        /// SubscribeToProjectClosingEvent and UnsubscribeFromProjectClosingEvent.
        /// </summary>
        public void SubscribeToProjectClosing(EventHandler<ProjectClosingEventArgs> eventHandler)
        {
            CodesysHelper.SubscribeToProjectClosingEvent(eventHandler);
        }

        public void UnsubscribeToProjectClosingEvent(EventHandler<ProjectClosingEventArgs> eventHandler)
        {
            CodesysHelper.UnsubscribeFromProjectClosingEvent(eventHandler);
        }

        public IView[] GetViews(Guid viewIdentifier)
        {
            return CodesysHelper.GetViews(viewIdentifier);
        }

        public void SubscribeToCommandExecutingEvent(EventHandler<CommandExecutingEventArgs> eventHandler)
        {
            CodesysHelper.SubscribeToCommandExecuting(eventHandler);
        }

        public void UnsubscribeFromCommandExecutingEvent(EventHandler<CommandExecutingEventArgs> eventHandler)
        {
            CodesysHelper.UnsubscribeCommandExecuting(eventHandler);
        }

        /// <summary>
        /// This method's name differs from the helper's ProgrammerEditorIsOpen; the helper's result
        /// is returned unchanged.
        /// </summary>
        public bool ProgramEditorIsOpen()
        {
            return CodesysHelper.ProgrammerEditorIsOpen();
        }

        public bool ReadWriteAccess(Guid objectIdentifier)
        {
            return CodesysHelper.ReadWriteAccess(objectIdentifier);
        }

        /// <summary>
        /// Registers a provider through the helper's PreBuildLanguageModel.
        /// RemoveLanguageModelFromPreBuildEvent undoes it through the helper's RemoveLanguageModel.
        /// </summary>
        public void AddLanguageModelToPreBuildEvent(ILanguageModelProvider languageModelProvider)
        {
            CodesysHelper.PreBuildLanguageModel(languageModelProvider);
        }

        public void RemoveLanguageModelFromPreBuildEvent(ILanguageModelProvider languageModelProvider)
        {
            CodesysHelper.RemoveLanguageModel(languageModelProvider);
        }

        /// <summary>
        /// Both arguments pass through unchanged, and nothing here checks that slotGuid names an
        /// existing object.
        /// </summary>
        public void ReplaceDevice(IDeviceIdentification deviceId, Guid slotGuid)
        {
            CodesysHelper.ReplaceDevice(deviceId, slotGuid);
        }

        /// <summary>
        /// Takes the ILanguageModelProvider2 type, separate from the pre-build registration above.
        /// RemoveObjectLanguageModel works by object identifier rather than by provider.
        /// </summary>
        public void ActivateLanguageModel(ILanguageModelProvider2 provider)
        {
            CodesysHelper.ActivateLanguageModel(provider);
        }

        public void RemoveObjectLanguageModel(Guid objectIdentifier)
        {
            CodesysHelper.RemoveObjectLanguageModel(objectIdentifier);
        }

        #endregion IGenericServices


        /// <summary>
        /// Forwards to the helper with no local cleanup. Handlers registered through this class are
        /// not removed by this call, so callers unsubscribe them separately.
        /// </summary>
        public void CloseAllProjects()
        {
            CodesysHelper.CloseAllProjects();
        }
    }
}
