// Stand-in for the host SDK: the few calls with which the host itself changes its state, so that
// the example and the tests can set a scene. It is not the host; see README.md.
using System;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.NavigatorControl;

namespace HostStandIn
{
    /// <summary>
    /// The one stand-in host of this process, made at first use.
    /// </summary>
    public static class Host
    {
        internal static readonly Engine Engine = new Engine();
        internal static readonly ObjectManager ObjectMgr = new ObjectManager();
        internal static readonly OnlineManager OnlineMgr = new OnlineManager();
        internal static readonly LanguageModelManager LanguageModelMgr = new LanguageModelManager();

        /// <summary>
        /// The language models active now.
        /// </summary>
        public static ILanguageModelProvider2[] ActiveLanguageModels => LanguageModelMgr.ActiveModels.ToArray();

        /// <summary>
        /// Opens a new project; the first open project is the primary one.
        /// </summary>
        public static IProject OpenProject()
        {
            return ((ProjectManager)Engine.Projects).Open();
        }

        public static Guid AddObject(int projectHandle, string name, IObject payload)
        {
            var entry = new ObjectEntry { Guid = Guid.NewGuid(), Name = name, Payload = payload };
            ObjectManager.GetProject(projectHandle).Objects.Add(entry);
            return entry.Guid;
        }

        public static void SetActiveApplication(int projectHandle, Guid applicationGuid)
        {
            ObjectManager.GetProject(projectHandle).ActiveApplication = applicationGuid;
        }

        /// <summary>
        /// Opens a view in the main window, showing the main window first when there is none. The
        /// view is a navigator with one node for each of the given objects.
        /// </summary>
        public static IView OpenView(Guid typeGuid, ViewVisibility visibility, params Guid[] nodeObjects)
        {
            var frame = (Frame)(Engine.Frame ??= new Frame());
            var view = new NavigatorView
            {
                TypeGuid = typeGuid, Visibility = visibility,
                AllSVNodes = nodeObjects.Select(guid => new SVNode { ObjectGuid = guid }).ToArray<ISVNode>()
            };
            frame.Views.Add(view);
            return view;
        }

        /// <summary>
        /// Closes the main window and its views.
        /// </summary>
        public static void CloseMainWindow()
        {
            Engine.Frame = null;
        }

        public static void LogIn(Guid deviceObjectGuid) => OnlineMgr.SetConnected(deviceObjectGuid, true);

        public static void LogOut(Guid deviceObjectGuid) => OnlineMgr.SetConnected(deviceObjectGuid, false);

        /// <summary>
        /// Loads a library into the project: its pre-compile context and a signature for each name.
        /// </summary>
        public static IPreCompileContext LoadLibrary(int projectHandle, Guid guid, params string[] signatureNames)
        {
            var library = new Library
            {
                Guid = guid, Signatures = signatureNames.Select(name => new Signature { Name = name }).ToList()
            };
            ObjectManager.GetProject(projectHandle).Libraries.Add(library);
            return library.Context;
        }

        public static void FinishLazyLibraryLoad(int projectHandle) => LanguageModelMgr.FinishLazyLibraryLoad(projectHandle);

        public static void Compile() => LanguageModelMgr.Compile();
    }
}
