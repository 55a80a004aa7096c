/*
 * Wraps the CODESYS engine, object manager, language model manager and online manager behind
 * static helpers, so the rest of the hook can look up projects, objects, views and devices and
 * subscribe to their events. Object reads usually resolve a GUID to a project handle and then ask
 * the object manager for a stub or a full meta object. The stub is used to filter by ObjectType
 * before loading the full object. Most lookups turn a missing primary project or a caught
 * exception into null or an empty result. Two pieces of static state are kept here: a shared
 * language model provider list with a single BeforeCompile subscription, and a private
 * ProjectClosing event that is forwarded once from the object manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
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
using ProgrammerInterface;

namespace CodesysHook
{
    public static class CodesysHelper
    {
        /// <summary>
        /// Reads Handle straight off PrimaryProject with no null check, so callers must confirm
        /// PrimaryProjectExists first, as most methods below do, or a NullReferenceException
        /// follows.
        /// </summary>
        internal static int PrimaryProjectHandle => SystemInstances.Engine.Projects.PrimaryProject.Handle;
        internal static bool PrimaryProjectExists =>
            SystemInstances.Engine.Projects.PrimaryProject != null;

        /// <summary>
        /// Has the same precondition as PrimaryProjectHandle: there must be a primary project to
        /// read ActiveApplication from.
        /// </summary>
        internal static Guid ActiveApplicationGuid =>
            SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication;

        /// <summary>
        /// An instance of the InputAssistantService, which enables the use of the input assistant.
        /// </summary>
        internal static IInputAssistantService InputAssistantService =>
            (IInputAssistantService)ComponentManager.Singleton.CreateInstance(
                new Guid("{D2F02EDB-8505-46aa-A9FA-C12B12910F74}"));

        /// <summary>
        /// An instance for the "Function block" input assistant category.
        /// </summary>
        internal static IInputAssistantCategory FunctionBlockAssistantCategory =>
            (IInputAssistantCategory)ComponentManager.Singleton
                .CreateInstance(new Guid("{f1e9e0a3-ff36-47aa-9f82-1e6c226a5792}"));

        /// <summary>
        /// An instance for the "Library function block" input assistant category.
        /// </summary>
        internal static IInputAssistantCategory LibraryFunctionBlockAssistantCategory =>
            (IInputAssistantCategory)ComponentManager.Singleton
                .CreateInstance(new Guid("{0cef452a-c855-491e-ad97-5015dfb06869}"));

        /// <summary>
        /// An instance of the VisualElementCreatorFactory, which enables the use of the visualization.
        /// </summary>
        internal static IVisualElemCreatorFactory VisualElementCreatorFactory =>
            (IVisualElemCreatorFactory)ComponentManager.Singleton.CreateInstance(
                new Guid("{C089B9CC-F170-4570-8EC0-F6ACF1116D4C}"));

        /// <summary>
        /// An instance of the ObjectMgr, which handles the different objects in CODESYS.
        /// </summary>
        internal static IObjectManager ObjectManager => SystemInstances.ObjectMgr;

        /// <summary>
        /// Runs the same test as PrimaryProjectExists.
        /// </summary>
        internal static bool ProjectActive => SystemInstances.Engine.Projects.PrimaryProject != null;

        /// <summary>
        /// Shared by every caller of PreBuildLanguageModel. It stays null until the first provider
        /// is added and is set back to null when the last one is removed.
        /// </summary>
        private static List<ILanguageModelProvider> languageModelProviders;
        /// <summary>
        /// Guards against attaching PreCompileEventHandler to BeforeCompile more than once. It is
        /// set when the handler is attached and cleared only when the provider list empties.
        /// </summary>
        private static bool subscribedToLanguageModel;

        /// <remarks>
        /// The IProject SVNode is SVNodeObject with an IObject of type IProject. The MetaObjectStub is different from the actual
        /// MetaObject gotten from the ObjectManager, in the way that the MetaObject is actually stored in CODESYS, whereas
        /// the MetaObjectStub contains the most important information about the object, but this information is not saved.
        /// For our purpose, the Stub is sufficient, since it only contains additional unnecessary information which wouldn't
        /// be used by us, which means we can save time loading them. Since the Stub only contains the most important information
        /// (which obviously includes the ObjectType), we can find the Online Device in the project, that we're communicating with.
        /// The online device itself isn't serializable, so we can't use the GetOnlineDevice in PlcCommunication, because
        /// then, CODESYS would complain about an Exception being thrown due to deserialization.
        /// </remarks>
        internal static IMetaObjectStub OnlineDeviceStub
        {
            get
            {
                // Without a primary project there are no objects to scan, and PrimaryProjectHandle
                // could not be read.
                if (!PrimaryProjectExists)
                {
                    return null;
                }

                // Scans every object of the primary project, keeps the stubs whose type is a
                // device object, and picks the first whose online device is connected, or null if
                // none are.
                return SystemInstances.ObjectMgr.GetAllObjects(
                        PrimaryProjectHandle)
                    .Select(guid =>
                        SystemInstances.ObjectMgr.GetMetaObjectStub(PrimaryProjectHandle, guid))
                    .Where(meta =>
                        typeof(IDeviceObject).IsAssignableFrom(
                            meta.ObjectType)).FirstOrDefault(metaObjectStub =>
                        SystemInstances.OnlineMgr.GetOnlineDevice(metaObjectStub.ObjectGuid)
                            .IsConnected);
            }
        }

        /// <summary>
        /// The NavigatorControl containing all the "svnodes" (available devices) for the DeviceView.
        /// </summary>
        internal static INavigatorControl GetDevicesNavigatorControl()
        {
            // Without a main frame there are no views to search, so the method returns null
            // instead of dereferencing it.
            if (SystemInstances.Engine.Frame == null)
            {
                return null;
            }

            var viewGuid = new Guid("d9b2b2cc-ea99-4c3b-aa42-1e5c49e65b84");
            var views =
                SystemInstances.Engine.Frame.GetViews(viewGuid);

            // Several views can share this GUID. The first one that holds at least one node is
            // returned, and null if every matching view is empty.
            return views.OfType<INavigatorControl>().FirstOrDefault(view =>
                view
                    .AllSVNodes.Length > 0);
        }

        /// <summary>
        /// The NavigatorControl containing all the "svnodes" (available devices) for the POU View.
        /// </summary>
        internal static INavigatorControl GetPouNavigatorControl()
        {
            if (SystemInstances.Engine.Frame == null)
            {
                return null;
            }

            var viewGuid = new Guid("21af5390-2942-461a-bf89-951aaf6999f1");
            var views =
                SystemInstances.Engine.Frame.GetViews(viewGuid);

            // Uses the same selection rule as GetDevicesNavigatorControl, applied to the views
            // registered under a different view GUID.
            return views.OfType<INavigatorControl>().FirstOrDefault(view => view.AllSVNodes.Length > 0);
        }
        /// <summary>
        /// Projects are searched in the order Projects enumerates them, so if a GUID appeared in
        /// two open projects the first one would win. Each project's full object list is fetched
        /// until a match is found.
        /// </summary>
        internal static IMetaObject GetObjectToRead(Guid identifier)
        {
            // Since GetObjectToRead needs the project handle of the project the object is in, each handle is checked
            // until we find the one that corresponds to the identifier
            var project =
                SystemInstances.Engine.Projects.Projects.FirstOrDefault(project =>
                    SystemInstances.ObjectMgr.GetAllObjects(project.Handle).Contains(identifier));

            if (project == null) { return null; }

            return SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, identifier);
        }

        /// <summary>
        /// Returns null when the stub lookup fails, which GetMetaObjectStubFromProject reports for
        /// an invalid GUID or a NullReferenceException. Otherwise it returns the stub's ObjectType
        /// without loading the full object.
        /// </summary>
        internal static Type GetObjectTypeFromProject(int projectHandle, Guid identifier)
        {
            var metaObject = GetMetaObjectStubFromProject(projectHandle, identifier);

            if (metaObject == null) { return null; }

            return metaObject.ObjectType;
        }

        /// <summary>
        /// Receives a read-write access for the object.
        /// </summary>
        internal static IMetaObject GetObjectToModify(Guid identifier)
        {
            // Only the primary project is searched here, unlike GetObjectToRead, which scans every
            // open project.
            if (!PrimaryProjectExists) return null;

            return SystemInstances.ObjectMgr.GetObjectToModify(PrimaryProjectHandle, identifier);
        }

        internal static void SaveObject(IMetaObject metaToSave)
        {
            // Read-only meta objects are ignored. For modifiable ones, this passes true as the
            // second SetObject argument, where ReleaseObject passes false.
            if (metaToSave.IsToModify)
            {
                SystemInstances.ObjectMgr.SetObject(metaToSave, true, null);
            }
        }

        /*
        * Returns all the ObjectGuids of the objects that are in the current project
        */
        internal static Guid[] GetAllObjects()
        {
            try
            {
                // On failure, callers get a one-element array holding Guid.Empty, not an empty
                // array, so a length check alone cannot tell them that no objects were found.
                if (!PrimaryProjectExists) return new[] { Guid.Empty };
                return SystemInstances.ObjectMgr.GetAllObjects(PrimaryProjectHandle);
            }
            catch (NullReferenceException)
            {
                return new[] { Guid.Empty };
            }
        }

        /*
         * Gives up the read and write access for the object.
         */
        internal static void ReleaseObject(IMetaObject metaObjectToRelease)
        {
            // Pairs with GetObjectToModify. Objects obtained read-only are skipped, and modifiable
            // ones are handed back with false, where SaveObject passes true.
            if (metaObjectToRelease.IsToModify)
            {
                SystemInstances.ObjectMgr.SetObject(metaObjectToRelease, false, null);
            }
        }

        /*
         * Displays an error information to the CODESYS programmer.
         */
        internal static void ErrorMessage(string errorString)
        {
            SystemInstances.Engine.MessageService.Error(errorString);
        }

        /*
         * Displays an warning information to the CODESYS programmer.
         */
        internal static void WarningMessage(string warningMessage)
        {
            SystemInstances.Engine.MessageService.Warning(warningMessage);
        }

        /*
         * Displays an information to the CODESYS programmer.
         */
        internal static void InformationMessage(string informationMessage)
        {
            SystemInstances.Engine.MessageService.Information(informationMessage);
        }

        /*
         * Displays a message, which prompts the user with some choice.
         */
        internal static PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult)
        {
            // Passes the arguments through and returns whatever choice the message service
            // reports.
            return SystemInstances.Engine.MessageService.Prompt(message, choice, defaultResult);
        }

        internal static IMetaObjectStub GetMetaObjectStub(Guid identifier)
        {
            try
            {
                // Returns null both when there is no primary project and when the object manager
                // throws a NullReferenceException. An invalid GUID exception is not caught here,
                // unlike in GetMetaObjectStubFromProject.
                return PrimaryProjectExists
                    ? SystemInstances.ObjectMgr.GetMetaObjectStub(PrimaryProjectHandle, identifier)
                    : null;
            }
            catch (NullReferenceException)
            {
                // The Stub is used when we want some general information about an Object, such as the ObjectType
                return null;
            }
        }

        /// <summary>
        /// Takes an explicit project handle, so it can inspect objects in any open project. Both
        /// InvalidObjectGuidException and NullReferenceException become null.
        /// </summary>
        private static IMetaObjectStub GetMetaObjectStubFromProject(int projectHandle, Guid identifier)
        {
            try
            {
                return SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, identifier);
            }
            catch (InvalidObjectGuidException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        internal static IPreCompileContext[] GetAllLibraryContexts()
        {
            return SystemInstances.LanguageModelMgr.LibraryContexts;
        }

        internal static ISignature[] FindSignaturesByName(Guid identifier, string name)
        {
            // Returns null instead of an empty array when no primary project is open.
            return PrimaryProjectExists
                ? SystemInstances.LanguageModelMgr.FindSignaturesByName(PrimaryProjectHandle,
                    identifier, name)
                : null;
        }

        /// <summary>
        /// Walks every open project. A GUID is kept when its stub's ObjectType implements
        /// IProgrammerDefinition, and each kept GUID is loaded read-only through GetObjectToRead.
        /// </summary>
        internal static IMetaObject[] GetAllProgrammers()
        {
            var projects = SystemInstances.Engine.Projects.Projects;
            var programmerList = new List<IMetaObject>(); // List of all programming units found in the project.

            try
            {
                foreach (var project in projects)
                {
                    var guidList = SystemInstances.ObjectMgr.GetAllObjects(project.Handle);
                    // AddRange enumerates the lazy Where/Select chain right here, inside the try.
                    // An InvalidProjectHandleException raised while filtering or loading is
                    // therefore caught below.
                    programmerList.AddRange(guidList.Where(guid =>
                            typeof(IProgrammerDefinition).IsAssignableFrom(
                                GetMetaObjectStubFromProject(project.Handle, guid).ObjectType))
                        .Select(GetObjectToRead));
                }
            }
            catch (InvalidProjectHandleException)
            {
                // Clearing makes the result all-or-nothing: one bad handle discards programmers
                // already collected from earlier projects, and an empty array is returned.
                programmerList.Clear();
            }

            return programmerList.ToArray();
        }

        internal static IMetaObject[] GetProjectProgrammers(int projectHandle)
        {
            var projects = SystemInstances.Engine.Projects.Projects;
            var programmerList = new List<IMetaObject>(); // List of all programming units found in the project.

            try
            {
                // A handle that matches no open project yields an empty array. The filter and the
                // exception handling are the same as in GetAllProgrammers.
                var project = projects.SingleOrDefault(proj => proj.Handle == projectHandle);
                if (project != null)
                {
                    var guidList = SystemInstances.ObjectMgr.GetAllObjects(project.Handle);
                    programmerList.AddRange(guidList.Where(guid =>
                            typeof(IProgrammerDefinition).IsAssignableFrom(
                                GetMetaObjectStubFromProject(project.Handle, guid).ObjectType))
                        .Select(GetObjectToRead));
                }
            }
            catch (InvalidProjectHandleException)
            {
                programmerList.Clear();
            }

            return programmerList.ToArray();
        }

        internal static IProject GetProjectFromObject(IMetaObject metaObject)
        {
            return SystemInstances.Engine.Projects.GetProjectByHandle(metaObject.ProjectHandle);
        }

        internal static bool HasProjectFinishedLoading()
        {
            if (!PrimaryProjectExists) { return false; }

            var isLoadProjectFinished =
                SystemInstances.ObjectMgr.IsLoadProjectFinished(PrimaryProjectHandle, out var percent);
            // Both conditions must hold: the manager must report loading finished and the percent
            // output must be exactly 0. Any other percent value counts as not finished.
            return isLoadProjectFinished && percent == 0;
        }

        internal static void LazyLibraryLoadNotification(EventHandler eventHandler)
        {
            // The lazy library event exists only on ILanguageModelManager10. With an older
            // manager, the subscription is silently skipped, and RemoveLazyLibraryLoadNotification
            // likewise does nothing.
            if (SystemInstances.LanguageModelMgr is ILanguageModelManager10 manager)
            {
                manager.AfterLazyLibraryLoad += eventHandler;
            }
        }

        internal static ILibraryLoader GetLibraryLoader()
        {
            // The system instance is looked up by the interface's full type name string.
            // GetDeviceRepositoryInstance uses the same pattern.
            return (ILibraryLoader)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ILibraryLoader).FullName);
        }

        internal static void RemoveLazyLibraryLoadNotification(EventHandler eventHandler)
        {
            if (SystemInstances.LanguageModelMgr is ILanguageModelManager10 manager)
            {
                manager.AfterLazyLibraryLoad -= eventHandler;
            }
        }

        internal static IConverterFromIEC GetConverterFromIEC()
        {
            return SystemInstances.LanguageModelMgr.GetConverterFromIEC();
        }

        internal static IConverterToIEC GetConverterToIEC()
        {
            // Asks for a converter whose display mode is decimal. The two boolean flags are passed
            // as given.
            return SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
        }

        internal static string GetIECLiteralValue(string valueInIECFormat)
        {
            object literalValue;
            var langConverter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            if (langConverter == null) { return null; }

            TypeClass typeClass;

            try
            {
                // The out parameter typeClass is filled by the converter but not used. Only the
                // literal value is returned.
                langConverter.GetLiteralValue(valueInIECFormat, out literalValue, out typeClass);
            }
            catch (FormatException) // If invalid value is entered.
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }

            // The literal is returned as its ToString form. A FormatException, an
            // OverflowException or a missing converter gives null instead.
            return literalValue.ToString();
        }

        internal static IFrame9 GetFrame()
        {
            // Returns null when there is no frame, and also when the frame does not implement
            // IFrame9.
            return SystemInstances.Engine.Frame as IFrame9;
        }

        internal static IScanner GetScannerForIdentifier(string name)
        {
            return SystemInstances.LanguageModelMgr.CreateScanner(name, true, true, true, true);
        }

        internal static IManagedLibraryManager CreateLibraryManager()
        {
            var libraryManagerGuid = new Guid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}");
            // The as cast yields null if the created component does not implement
            // IManagedLibraryManager.
            return ComponentManager.Singleton.CreateInstance(libraryManagerGuid) as IManagedLibraryManager;
        }

        internal static void ObjectModifiedEventSubscription(ObjectModifiedEventHandler eventHandler)
        {
            // A null handler is ignored here, while RemoveObjectModifiedEvent detaches whatever it
            // is given.
            if (eventHandler == null) { return; }

            SystemInstances.ObjectMgr.ObjectModified += eventHandler;
        }
        internal static void RemoveObjectModifiedEvent(ObjectModifiedEventHandler eventHandler)
        {
            SystemInstances.ObjectMgr.ObjectModified -= eventHandler;
        }

        internal static IOnlineDevice GetOnlineDevice(Guid objectIdentifier)
        {
            return SystemInstances.OnlineMgr.GetOnlineDevice(objectIdentifier);
        }

        internal static void SubscribeLoginAndLogoutEvents(AfterDeviceLoginEventHandler loginEventHandler,
            AfterDeviceLogoutEventHandler logoutEventHandler)
        {
            // A null login handler returns before either event is touched, so the logout handler
            // is attached only when both handlers are non-null.
            if (loginEventHandler == null) { return; }

            SystemInstances.OnlineMgr.AfterDeviceLogin += loginEventHandler;
            if (logoutEventHandler == null) { return; }

            SystemInstances.OnlineMgr.AfterDeviceLogout += logoutEventHandler;
        }

        internal static void RemoveLoginAndLogoutEvents(AfterDeviceLoginEventHandler loginEventHandler,
            AfterDeviceLogoutEventHandler logoutEventHandler)
        {
            SystemInstances.OnlineMgr.AfterDeviceLogin -= loginEventHandler;
            SystemInstances.OnlineMgr.AfterDeviceLogout -= logoutEventHandler;
        }

        /// <summary>
        /// Kept private so that the object manager's ProjectClosing is subscribed once and fanned
        /// out here through ObjectMgrProjectClosing.
        /// </summary>
        private static event EventHandler<ProjectClosingEventArgs> ProjectClosingEvent;

        internal static void SubscribeToProjectClosingEvent(EventHandler<ProjectClosingEventArgs> eventHandler)
        {
            // When there are no local subscribers yet, the forwarder is removed before it is
            // added. Repeated first-subscriptions therefore still leave exactly one forwarder on
            // the object manager.
            if (ProjectClosingEvent == null)
            {
                SystemInstances.ObjectMgr.ProjectClosing -= ObjectMgrProjectClosing;
                SystemInstances.ObjectMgr.ProjectClosing += ObjectMgrProjectClosing;
            }

            ProjectClosingEvent += eventHandler;
        }

        internal static void UnsubscribeFromProjectClosingEvent(EventHandler<ProjectClosingEventArgs> eventHandler)
        {
            // Only the local subscriber is removed. The forwarder stays attached to the object
            // manager and returns early once ProjectClosingEvent is null.
            ProjectClosingEvent -= eventHandler;
        }

        internal static IView[] GetViews(Guid viewIdentifier)
        {
            // Guid.Empty selects every view of the frame. Any other GUID filters by that view
            // identifier, and a missing frame gives null.
            return SystemInstances.Engine.Frame == null
                ? null
                : viewIdentifier != Guid.Empty
                    ? SystemInstances.Engine.Frame.GetViews(viewIdentifier)
                    : SystemInstances.Engine.Frame.GetViews();
        }

        internal static void SubscribeToCommandExecuting(EventHandler<CommandExecutingEventArgs> eventHandler)
        {
            // CommandExecuting exists only on ICommandManager3. With an older command manager,
            // nothing is subscribed and nothing is reported back.
            if (SystemInstances.Engine.CommandManager is not ICommandManager3 cmdManager3) { return; }

            cmdManager3.CommandExecuting += eventHandler;
        }

        internal static void UnsubscribeCommandExecuting(EventHandler<CommandExecutingEventArgs> eventHandler)
        {
            if (SystemInstances.Engine.CommandManager is not ICommandManager3 cmdManager3) { return; }

            cmdManager3.CommandExecuting -= eventHandler;
        }

        internal static bool ProgrammerEditorIsOpen()
        {
            var frame = SystemInstances.Engine.Frame as IFrame9;
            var views =
                SystemInstances.Engine.Frame.GetViews(
                    new Guid("{CEBDD9C7-C017-4D14-96DD-E1B6C6580424}")); // ProgrammingUnit guid

            // When the frame is an IFrame9, a view counts only if its visibility is not Hidden.
            // Otherwise the mere presence of any matching view is enough.
            return frame == null ? views.Length > 0 : views.Any(view => frame.GetVisibility(view) != ViewVisibility.Hidden);
        }

        internal static bool ReadWriteAccess(Guid objectIdentifier)
        {
            if (!PrimaryProjectExists) return false;

            // Access counts as granted only when the engine implements IEngine2 and
            // CheckObjectAccess returns null. Any non-null result, or an older engine, gives
            // false.
            return SystemInstances.Engine is IEngine2 engine2 &&
                   engine2.CheckObjectAccess(PrimaryProjectHandle, objectIdentifier,
                       ObjectPermissionKind.ReadWrite) == null;
        }

        internal static void PreBuildLanguageModel(ILanguageModelProvider languageModelProvider)
        {
            // Every call adds the provider, duplicates included, but only the first call attaches
            // PreCompileEventHandler. For example, adding A then B leaves a list of two with one
            // subscription.
            languageModelProviders ??= new List<ILanguageModelProvider>();
            languageModelProviders.Add(languageModelProvider);
            // We don't want to subscribe multiple times when initiating the BufferedContext
            if (subscribedToLanguageModel) { return; }
            // This eventhandler will be called when the languagemodel is built.
            SystemInstances.LanguageModelMgr.BeforeCompile += PreCompileEventHandler;
            subscribedToLanguageModel = true;
        }

        internal static void RemoveLanguageModel(ILanguageModelProvider languageModelProvider)
        {
            RemoveLanguageModelProvider(languageModelProvider);
        }

        internal static IDeviceRepository GetDeviceRepositoryInstance()
        {
            return (IDeviceRepository)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName);
        }

        internal static void ReplaceDevice(IDeviceIdentification deviceId, Guid slotGuid)
        {
            // Nothing is executed without a primary project, a device identification and a
            // non-empty slot GUID.
            if (!PrimaryProjectExists || deviceId == null || slotGuid == Guid.Empty) { return; }

            // The command receives five strings in this order: project handle, device type, device
            // id, version and slot GUID. The invariant culture keeps the numbers free of locale
            // formatting.
            var newDeviceData = new[]
            {
                PrimaryProjectHandle.ToString(CultureInfo.InvariantCulture),
                deviceId.Type.ToString(CultureInfo.InvariantCulture),
                deviceId.Id,
                deviceId.Version,
                slotGuid.ToString()
            };

            // Runs the command through ICommandManager2 with the string array as its arguments.
            var commandGuid = new Guid("{361c88a2-559e-4893-9fc5-c2fc635dcbc4}");
            ((ICommandManager2)SystemInstances.Engine.CommandManager).ExecuteCommand(commandGuid,
                newDeviceData);
        }

        internal static IStructuredView GetStructuredView()
        {
            if (!PrimaryProjectExists) { return null; }

            // Guid parsing ignores case, so this is the same view GUID that
            // GetDevicesNavigatorControl uses.
            var viewGuid = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");
            return SystemInstances.ObjectMgr.GetStructuredView(PrimaryProjectHandle, viewGuid);
        }

        internal static void ActivateLanguageModel(ILanguageModelProvider2 provider)
        {
            try
            {
                // A NullReferenceException from the manager is swallowed, so activation then
                // simply does not happen.
                SystemInstances.LanguageModelMgr.PutLanguageModel(provider, false);
            }
            catch (NullReferenceException)
            {
            }
        }

        internal static void RemoveObjectLanguageModel(Guid objectIdentifier)
        {
            // Always targets the primary project handle, so a primary project must exist when this
            // is called.
            SystemInstances.LanguageModelMgr.RemoveLanguageModelOfObject(PrimaryProjectHandle,
                objectIdentifier);
        }

        internal static Guid[] GetAllObjects(int projectHandle)
        {
            try
            {
                return SystemInstances.ObjectMgr.GetAllObjects(projectHandle);
            }
            catch (NullReferenceException)
            {
                // Only NullReferenceException is mapped to a one-element array holding Guid.Empty.
                // An invalid handle still throws to the caller.
                return new[] { Guid.Empty };
            }
        }

        internal static int[] GetProjectHandleOfObject(string objectName)
        {
            var openProjects = SystemInstances.Engine.Projects.Projects;
            var projectHandleList = new List<int>();

            try
            {
                // Returns the handle of each open project holding at least one object whose stub
                // Name equals objectName exactly and case-sensitively. For example, a match in
                // projects 1 and 3 gives [1, 3].
                projectHandleList.AddRange(openProjects
                    .Select(project => new
                    {
                        project,
                        guidList = SystemInstances.ObjectMgr.GetAllObjects(project.Handle)
                    })
                    .Where(projectObjects => projectObjects.guidList.Any(guid =>
                        GetMetaObjectStubFromProject(projectObjects.project.Handle, guid).Name == objectName)).Select(projectObjects => projectObjects.project.Handle));
            }
            catch (InvalidProjectHandleException)
            {
                projectHandleList.Clear();
            }

            return projectHandleList.ToArray();
        }

        /// <summary>
        /// Closes all active projects.
        /// </summary>
        internal static void CloseAllProjects()
        {
            // Calls Close on each project of the engine's project collection, in enumeration
            // order.
            foreach (var project in SystemInstances.Engine.Projects.Projects)
            {
                project.Close();
            }
        }

        private static void PreCompileEventHandler(object sender, CompileEventArgs e)
        {
            // Runs before each compile while subscribed. It rescans every open project for
            // programmers and for language model providers.
            var allProgrammers = GetAllProgrammers().Select(prog => prog.ObjectGuid);

            var allLanguageModels = GetAllLanguageModelsInProject().Select(lmp => lmp.ObjectGuid);

            // Since we need to activate the language model, we need to make sure we're not activating programmers that
            // don't have languagemodels, or activating languagemodels without the object being hooked into codesys
            var activateLanguageModels = allProgrammers.Intersect(allLanguageModels);

            // Each GUID in the intersection is loaded read-only. Its Object is registered only if
            // it implements ILanguageModelProvider2, with the same false flag used by
            // ActivateLanguageModel.
            foreach (var programmer in activateLanguageModels.Select(GetObjectToRead)
                         .Select(programmer => programmer.Object).OfType<ILanguageModelProvider2>())
            {
                SystemInstances.LanguageModelMgr.PutLanguageModel(programmer, false);
            }
        }

        /// <summary>
        /// Uses the same scan as GetAllProgrammers, but filters for ObjectType implementing
        /// ILanguageModelProvider2. An invalid handle also empties the whole result.
        /// </summary>
        private static IEnumerable<IMetaObject> GetAllLanguageModelsInProject()
        {
            var languageModels = new List<IMetaObject>();

            var projects = SystemInstances.Engine.Projects.Projects;
            try
            {
                foreach (var project in projects)
                {
                    var guidList = SystemInstances.ObjectMgr.GetAllObjects(project.Handle);
                    languageModels.AddRange(guidList.Where(guid =>
                            typeof(ILanguageModelProvider2).IsAssignableFrom(
                                GetMetaObjectStubFromProject(project.Handle, guid).ObjectType))
                        .Select(GetObjectToRead));
                }
            }
            catch (InvalidProjectHandleException)
            {
                languageModels.Clear();
            }

            return languageModels.ToArray();
        }

        private static void RemoveLanguageModelProvider(ILanguageModelProvider languageModelProvider)
        {
            // Nothing to remove while no provider is registered.
            if (languageModelProviders == null) { return; }
            // List.Remove drops one occurrence only. A provider added twice must therefore be
            // removed twice before it stops counting.
            languageModelProviders.Remove(languageModelProvider);
            // Continuing the A and B example: removing A leaves one entry and the subscription
            // stays. Removing B empties the list, detaches BeforeCompile and resets the flag, so
            // the next PreBuildLanguageModel subscribes again.
            if (languageModelProviders.Count <= 0)
            {
                languageModelProviders = null;
                SystemInstances.LanguageModelMgr.BeforeCompile -= PreCompileEventHandler;
                subscribedToLanguageModel = false;
            }
        }

        private static void ObjectMgrProjectClosing(object sender, ProjectClosingEventArgs e)
        {
            if (ProjectClosingEvent == null) { return; }
            // Handlers run one at a time in subscription order, all with the same sender and event
            // args.
            foreach (var handler in ProjectClosingEvent.GetInvocationList())
            {
                handler.DynamicInvoke(sender, e);
                // Once a handler sets a CancelledByUserException on the args, the remaining
                // handlers are not invoked.
                if (e.Exception is CancelledByUserException)
                {
                    return;
                }
            }
        }


    }
}
