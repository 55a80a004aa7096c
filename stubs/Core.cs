// Stand-in for the host SDK: a plain in-memory host that lets the library run without the
// programming environment. It is not the host; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Views;
using HostStandIn;

namespace _3S.CoDeSys.Core
{
    #region Contracts

    /// <summary>
    /// The host's own instances, made with the stand-in host at first use.
    /// </summary>
    public static class SystemInstances
    {
        public static IEngine Engine => Host.Engine;
        public static IObjectManager ObjectMgr => Host.ObjectMgr;
        public static IOnlineManager OnlineMgr => Host.OnlineMgr;
        public static ILanguageModelManager LanguageModelMgr => Host.LanguageModelMgr;
    }

    public interface IEngine
    {
        IProjectManager Projects { get; }

        /// <summary>
        /// The main window's frame, or null when the host has no main window.
        /// </summary>
        IFrame Frame { get; }

        IMessageService MessageService { get; }
        ICommandManager CommandManager { get; }
    }

    public interface IEngine2 : IEngine
    {
        /// <summary>
        /// Returns null when the access is granted, otherwise the reason it is refused.
        /// </summary>
        string CheckObjectAccess(int projectHandle, Guid objectGuid, ObjectPermissionKind permission);
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }
        IProject[] Projects { get; }
        IProject GetProjectByHandle(int handle);
    }

    public interface IProject
    {
        int Handle { get; }
        Guid ActiveApplication { get; }
        void Close();
    }

    public interface IMessageService
    {
        void Error(string message);
        void Warning(string message);
        void Information(string message);
        PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult);
    }

    public enum PromptChoice
    {
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum PromptResult
    {
        OK,
        Cancel,
        Yes,
        No
    }

    public interface ICommandManager
    {
    }

    public interface ICommandManager2 : ICommandManager
    {
        void ExecuteCommand(Guid commandGuid, string[] arguments);
    }

    public interface ICommandManager3 : ICommandManager2
    {
        event EventHandler<CommandExecutingEventArgs> CommandExecuting;
    }

    public class CommandExecutingEventArgs : EventArgs
    {
        public CommandExecutingEventArgs(Guid commandGuid, string[] arguments)
        {
            CommandGuid = commandGuid;
            Arguments = arguments;
        }

        public Guid CommandGuid { get; }
        public string[] Arguments { get; }
    }

    public enum ObjectPermissionKind
    {
        ReadWrite
    }

    public class CancelledByUserException : Exception
    {
    }

    #endregion Contracts

    #region Stand-in classes

    internal class Engine : IEngine2
    {
        public IProjectManager Projects { get; } = new ProjectManager();
        public IFrame Frame { get; internal set; }
        public IMessageService MessageService { get; } = new MessageService();
        public ICommandManager CommandManager { get; } = new CommandManager();

        public string CheckObjectAccess(int projectHandle, Guid objectGuid, ObjectPermissionKind permission)
        {
            var entry = Host.ObjectMgr.Find(projectHandle, objectGuid);
            if (entry == null) { return "The project does not hold this object."; }

            return entry.IsCheckedOut ? "The object is already open for modification." : null;
        }
    }

    internal class ProjectManager : IProjectManager
    {
        internal readonly List<Project> OpenProjects = new List<Project>();
        private int lastHandle;

        public IProject PrimaryProject => OpenProjects.FirstOrDefault();
        public IProject[] Projects => OpenProjects.ToArray<IProject>();

        public IProject GetProjectByHandle(int handle)
        {
            return OpenProjects.Find(project => project.Handle == handle);
        }

        internal Project Open()
        {
            var project = new Project(++lastHandle);
            OpenProjects.Add(project);
            return project;
        }
    }

    internal class Project : IProject
    {
        internal readonly List<ObjectEntry> Objects = new List<ObjectEntry>();
        internal readonly List<Library> Libraries = new List<Library>();

        internal Project(int handle)
        {
            Handle = handle;
        }

        public int Handle { get; }
        public Guid ActiveApplication { get; internal set; }
        internal bool LazyLibraryLoadFinished { get; set; }

        /// <summary>
        /// Asks the closing handlers first; a CancelledByUserException left in the arguments keeps
        /// the project open.
        /// </summary>
        public void Close()
        {
            var args = new ProjectClosingEventArgs(Handle);
            Host.ObjectMgr.RaiseProjectClosing(args);
            if (args.Exception is CancelledByUserException) { return; }

            Host.LanguageModelMgr.ActiveModels.RemoveAll(model => Objects.Any(entry => entry.Payload == model));
            ((ProjectManager)Host.Engine.Projects).OpenProjects.Remove(this);
        }
    }

    internal class MessageService : IMessageService
    {
        public void Error(string message) => Console.WriteLine("Error: " + message);
        public void Warning(string message) => Console.WriteLine("Warning: " + message);
        public void Information(string message) => Console.WriteLine("Information: " + message);

        /// <summary>
        /// Reads the answer from one line of standard input; an answer the choice does not allow,
        /// an empty line or the end of input give the default result.
        /// </summary>
        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult)
        {
            var allowed = choice == PromptChoice.OKCancel
                ? new[] { PromptResult.OK, PromptResult.Cancel }
                : choice == PromptChoice.YesNo
                    ? new[] { PromptResult.Yes, PromptResult.No }
                    : new[] { PromptResult.Yes, PromptResult.No, PromptResult.Cancel };
            Console.WriteLine("Prompt: " + message + " [" + string.Join("/", allowed) + "]");

            var answer = Console.ReadLine()?.Trim();
            return allowed.Where(result => string.Equals(result.ToString(), answer, StringComparison.OrdinalIgnoreCase))
                .DefaultIfEmpty(defaultResult).First();
        }
    }

    internal class CommandManager : ICommandManager3
    {
        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;

        /// <summary>
        /// Only announces the command; the stand-in carries out none.
        /// </summary>
        public void ExecuteCommand(Guid commandGuid, string[] arguments)
        {
            CommandExecuting?.Invoke(this, new CommandExecutingEventArgs(commandGuid, arguments));
        }
    }

    #endregion Stand-in classes
}
