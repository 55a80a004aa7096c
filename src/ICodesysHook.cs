using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.NavigatorControl;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.InputAssistant;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.VisualElem;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Online;

namespace CodesysHook
{
    /// <summary>
    /// This contract lets add-ins reach the programming environment without calling CodesysHelper
    /// directly. Its one implementation shown here, CodesysHookImplementation, forwards every
    /// member to that helper.
    /// </summary>
    public interface ICodesysHook
    {
        #region Project

        /// <summary>
        /// Returns a handle to the primary project instance.
        /// </summary>
        int PrimaryProjectHandle { get; }

        /// <summary>
        /// Returns the object guid of the active application. This can be used when you want to compile or export the current active application.
        /// </summary>
        Guid ActiveApplicationGuid { get; }

        /// <summary>
        /// Gets the input assistant service.
        /// </summary>
        IInputAssistantService InputAssistantService { get; }

        /// <summary>
        /// Gets the function block assistant category for input assistent for the application.
        /// </summary>
        IInputAssistantCategory FunctionBlockAssistantCategory { get; }

        /// <summary>
        /// Gets the libraray function block assistent category for input assistent for the library.
        /// </summary>
        IInputAssistantCategory LibraryFunctionBlockAssistantCategory { get; }

        /// <summary>
        /// Returns an instance of the IStructuredView provider object which allows access to the Object Organizer in the main window. The IStructuredView interface provides properties to directly manipulate the Structured Object View.
        /// </summary>
        IStructuredView StructuredView { get; }

        /// <summary>
        /// Is the project active. This property should be tested before making any active calls and if the value is false none of the getCoDeSysInfo calls will work.
        /// </summary>
        bool ProjectActive { get; }

        /// <summary>
        ///  This is a meta object stub for the online device if it exists.  This is an object stub.
        /// </summary>
        IMetaObjectStub OnlineDeviceStub { get; }

        #endregion Project

        #region Services

        /// <summary>
        /// Returns the converted to iec interface for getting the iec values for the given parameters
        /// </summary>
        IConverterToIEC ConverterToIEC { get; }

        /// <summary>
        /// Converts the values from IEC values to a more human readable format.
        /// </summary>
        IConverterFromIEC ConverterFromIEC { get; }

        /// <summary>
        /// This interface loads a library.
        /// </summary>
        ILibraryLoader LibraryLoader { get; }

        /// <summary>
        /// This the navigator control for all of the devices.
        /// </summary>
        INavigatorControl DevicesNavigatorControl { get; }

        /// <summary>
        /// This is the POU navigator control which describes the method information for the POU via code.
        /// </summary>
        INavigatorControl PouNavigatorControl { get; }

        /// <summary>
        /// This is the frame for the main window.
        /// </summary>
        IFrame9 Frame { get; }

        /// <summary>
        /// Gets the export class visual element factory used to create visual elements from the object classes.
        /// </summary>
        IVisualElemCreatorFactory VisualElementFactory { get; }

        /// <summary>
        /// Gets the IDeviceRepositiory instance so that the Exporter class can function.
        /// </summary>
        IDeviceRepository DeviceRepository { get; }

        /// <summary>
        /// This interface is used to get a set of IMetaObjectStubs.  There is a deprecated method that is available to use but most Exporter related classes use IMetaObjectStubs.  These are comparable in scope to meta objects.  If you need additional information or a generic object you will need to convert the IMetaObjectStub to a IMetaObject via the GetObject call in this class
        /// </summary>
        IObjectManager ObjectManager { get; }

        #endregion Services

        #region IMetaObject

        /// <summary>
        /// A wrapper to ObjectManager.GetObject(identifier, modifiable).  This GetObject method is similar to the getCoDeSysObject method in the CodesysUtility.  If modifiable then the object returned is modifiable (GetObjectToModify) otherwise it is read only.
        /// </summary>
        /// <param name="identifier">An identifier "Guid" for the object in question</param>
        /// <param name="modifiable">whether or not you want to modify the object.  This in turn calls ObjectManager.GetObjectToRead(identifier) versus ObjectManager.GetObjectToModify(identifier)</param>
        /// <returns></returns>
        IMetaObject GetObject(Guid identifier, bool modifiable);

        /// <summary>
        /// This is a combination of ObjectManager.SaveObject(obj); and ObjectManager.ReleaseObject(obj);
        /// </summary>
        /// <param name="metaObjectToSave">The object obtained from getObject.  The object is saved and then released if the object is not modifiable and attempted to be saved a an Invalid Operation is thrown.</param>
        void CommitAndReleaseObject(IMetaObject metaObjectToSave);

        /// <summary>
        /// Returns all objects in the project.  Section BUG WORKAROUND is from the C# Wrapper example code. Project.GetAllObjects() throws an exception in this case.  Code follows project.GetAllObjects().
        /// </summary>
        /// <returns>The identifiers of the objects within the project.  It requires an additional operation to call GetObject to obtain the meta object.</returns>
        Guid[] GetAllObjects();

        /// <summary>
        /// This method is an overloaded version of GetAllObjects that allows you to obtain a list of all objects in the specified project.  
        /// </summary>
        Guid[] GetAllObjects(int projectHandle);

        /// <summary>
        /// This method allows you to determine the type of an object in a specified project given its guid.
        /// </summary>
        Type GetObjectTypeFromProject(int projectHandle, Guid identifier);


        /// <summary>
        /// A shortcut hook into _objectManager but with a shorter name.
        /// </summary>
        /// <param name="identifier">The identifier of the object that caller wants to read for.</param>
        /// <returns>This method can return null if there is no meta object with the given identifier give</returns>
        IMetaObject GetObjectToRead(Guid identifier);

        /// <summary>
        /// Given the name of an object returns an array of project handles that are opened in CoDeSys instance and contain an object with this name
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns>array of project handles that are opened in CoDeSys instance and contain an object with name objectName</returns>
        int[] GetProjectHandleOfObject(string objectName);

        /// <summary>
        /// This method releases the object if it is modifiable and does not commit (save it).
        /// </summary>
        /// <param name="metaObjectToRelease">The object that caller wants to release.</param>
        void ReleaseObjectWithoutCommitting(IMetaObject metaObjectToRelease);

        #endregion IMetaObject

        #region IGenericService

        /// <summary>
        /// Each of these three methods shows the given text to the user with the matching severity:
        /// error, warning or information.
        /// </summary>
        void AlertUserToError(string errorMessage);
        void AlertUserToWarning(string warningMessage);
        void AlertUserToInformation(string informationMessage);
        /// <summary>
        /// Shows the message with the choices given by choice and returns the result the user
        /// picks. The defaultResult value is passed through to CodesysHelper.Prompt together with
        /// the message and the choice.
        /// </summary>
        PromptResult AlertUserToPrompt(string message, PromptChoice choice, PromptResult defaultResult);
        /// <summary>
        /// Gets the stub for the given identifier. A stub is lighter than a full meta object. Call
        /// GetObject with the same identifier when the full object is needed.
        /// </summary>
        IMetaObjectStub GetMetaObjectStub(Guid identifier);

        /// <summary>
        /// Gets all of the pre compiling contexts for the project
        /// </summary>
        /// <returns></returns>
        IPreCompileContext[] GetLibraryContexts();

        /// <summary>
        /// The identifier and the name are both passed through to
        /// CodesysHelper.FindSignaturesByName. The result is an array, so one name can match
        /// several signatures.
        /// </summary>
        ISignature[] FindSignaturesByName(Guid identifier, string name);

        /// <summary>
        /// returns and array of all metaobjects that is IProgrammer
        /// </summary>
        /// <returns></returns>
        IMetaObject[] GetAllProgrammers();

        /// <summary>
        ///  returns an array of all metaobjects that are IProgrammer and are in that project
        /// </summary>
        /// <param name="projectHandle"></param>
        /// <returns></returns>
        IMetaObject[] GetProgrammersInProject(int projectHandle);


        /// <summary>
        /// Returns the project that holds the given meta object. Use this to find the project
        /// handle for objects obtained without knowing which project they came from.
        /// </summary>
        IProject GetProjectFromMetaObject(IMetaObject metaObject);

        /// <summary>
        /// Lazy loading library is interesting in that non-essential loading that occurs after the project starts is considered Lazy. This tells if the project has finished this lazy loading of libraries.
        /// </summary>
        /// <returns></returns>
        bool HasProjectFinishedLoading();

        /// <summary>
        /// This method registers an event that is called when the project has finished lazy loading libraries
        /// </summary>
        void LazyLibraryLoadFinishedNotification(EventHandler eventHandler);

        /// <summary>
        /// Removes the lazy loading library from the event handler list.
        /// </summary>
        /// <param name="eventHandler">The event to be removed.</param>
        void RemoveLazyLibraryLoadNotification(EventHandler eventHandler);

        /// <summary>
        /// Turns a value, in Human friendly form into an IEC literal value.
        /// </summary>
        /// <param name="valueInIECFormat">The value to be converted</param>
        /// <returns>IEC Format of the request as a string</returns>
        string GetIECLiteralValue(string valueInIECFormat);

        /// <summary>
        /// Returns the scanner required to use the IECLanguage gripper and get the IdentQueryResult back from Codesys.
        /// You will need to do sometyhing like this to use it
        /// CodesysHookImplementation fx = new CodesysHookImplementation();
        /// IScanner iScan = fx.GetScannerForIdentifier("something");
        /// iScan.Input = "something";
        /// iScan.Scan();
        /// IEC2ElemInternal elem = iScan.Result;
        /// </summary>
        /// <param name="name">This is a comma delimited list of objects that need to be scanned.</param>
        /// <returns></returns>
        IScanner GetScannerForIdentifier(string name);

        /// <summary>
        /// returns an IManagedLibraryManager object that will allow you to install libraries.  You must initialize the object and call CreateAndInstallExtendedLibraryStubs.
        /// </summary>
        /// <returns>A library manager object.  If an exception is not thrown then this method will be successful.</returns>
        IManagedLibraryManager CreateLibraryManager();

        /// <summary>
        /// Registers an object modified event that is called when any object is modified in the project.
        /// </summary>
        /// <param name="eventHandler">event handler to call when the given object is modified.  This provides both the old and new versions of the object</param>
        void ObjectModifiedEvent(ObjectModifiedEventHandler eventHandler);

        /// <summary>
        /// Removes an object modified event and restores the previous (if any) event
        /// from ProgramEvents standard monitoring.
        /// </summary>
        /// <param name="eventHandler">The event handler to be removed</param>
        void RemoveObjectModifiedEvent(ObjectModifiedEventHandler eventHandler);

        /// <summary>
        /// Returns an IOnlineDevice instance that allows the developer to access the current IEC variables.
        /// </summary>
        /// <param name="objectIdentifier">The objects such as GVLs that is used to create the online device object.</param>
        /// <returns></returns>
        IOnlineDevice GetOnlineDevice(Guid objectIdentifier);

        /// <summary>
        /// This method allows the developer to subscribe to the events that happen after login and after logout.
        /// </summary>
        /// <param name="loginEventHandler">Called after logging on</param>
        /// <param name="logoutEventHandler">called after logging off.</param>
        void SubscribeToLoginAndLogoutEvents(AfterDeviceLoginEventHandler loginEventHandler, AfterDeviceLogoutEventHandler logoutEventHandler);

        /// <summary>
        /// This method allows the developer to remove the events that happen after login and after logout.
        /// </summary>
        /// <param name="loginEventHandler">Called after logging on</param>
        /// <param name="logoutEventHandler">called after logging off.</param>
        void RemoveLoginAndLogoutEvents(AfterDeviceLoginEventHandler loginEventHandler, AfterDeviceLogoutEventHandler logoutEventHandler);

        /// <summary>
        /// This method allows one to subscribe to the Project Closing event.
        /// </summary>
        /// <param name="eventHandler"></param>
        void SubscribeToProjectClosing(EventHandler<ProjectClosingEventArgs> eventHandler);

        /// <summary>
        /// This method allows one to unsubscribe from the Project Closing event.
        /// </summary>
        /// <param name="eventHandler"></param>
        void UnsubscribeToProjectClosingEvent(EventHandler<ProjectClosingEventArgs> eventHandler);

        /// <summary>
        /// Returns all open editors that have a view equal to the provided view identifier
        /// </summary>
        IView[] GetViews(Guid viewIdentifier);


        /// <summary>
        /// This subscribes one to the global command execution event.
        /// </summary>
        /// <param name="eventHandler"></param>
        void SubscribeToCommandExecutingEvent(EventHandler<CommandExecutingEventArgs> eventHandler);

        /// <summary>
        /// This method will unsubscribe the subscribers to the command event.
        /// </summary>
        /// <param name="eventHandler"></param>
        void UnsubscribeFromCommandExecutingEvent(EventHandler<CommandExecutingEventArgs> eventHandler);

        /// <summary>
        /// Simple check to see if the CODESYS Programming Language editors are open.
        /// </summary>
        /// <returns></returns>
        bool ProgramEditorIsOpen();

        /// <summary>
        /// Used to perform Read/Write checks on the given object.
        /// </summary>
        /// <returns></returns>
        bool ReadWriteAccess(Guid objectIdentifier);

        /// <summary>
        /// This method allows the programmer to subscribe, to the CODESYS event showing when a project is built.  The event is up to you as the programmer to determine what it needs to do upon invocation.
        /// </summary>
        /// <param name="languageModelProvider"></param>
        void AddLanguageModelToPreBuildEvent(ILanguageModelProvider languageModelProvider);

        /// <summary>
        /// This method unsubscribes the programmer from the build event.
        /// </summary>
        /// <param name="languageModelProvider"></param>
        void RemoveLanguageModelFromPreBuildEvent(ILanguageModelProvider languageModelProvider);

        /// <summary>
        /// This method replaces device
        /// </summary>
        void ReplaceDevice(IDeviceIdentification deviceId, Guid slotGuid);

        /// <summary>
        /// Hands a provider of type ILanguageModelProvider2 to CodesysHelper.ActivateLanguageModel.
        /// This is a separate path from the pre-build registration, which takes an
        /// ILanguageModelProvider.
        /// </summary>
        void ActivateLanguageModel(ILanguageModelProvider2 provider);

        /// <summary>
        /// Takes only an object identifier, so the language model to remove is found by the object
        /// it belongs to, not by provider.
        /// </summary>
        void RemoveObjectLanguageModel(Guid objectIdentifier);

        /// <summary>
        /// Closes all projects in the hook.
        /// </summary>
        void CloseAllProjects();

        #endregion IGenericServices
    }


}
