/*
 * Checks the project state the hook reports and how project-closing handlers can stop a close. A
 * handler cancels by setting e.Exception to a CancelledByUserException. Once that happens, the
 * handlers after it are skipped and the project stays open.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using HostStandIn;
using Xunit;

namespace CodesysHook.Tests
{
    public class ProjectTests : HostTest
    {
        [Fact]
        public void ProjectStateFollowsTheOpenProject()
        {
            // With no project open, the hook reports no active project and no finished load.
            Assert.False(hook.ProjectActive);
            Assert.False(hook.HasProjectFinishedLoading());

            var project = Host.OpenProject();
            var application = Guid.NewGuid();
            Host.SetActiveApplication(project.Handle, application);
            var unitGuid = Host.AddObject(project.Handle, "PLC_PRG", new Unit());

            Assert.True(hook.ProjectActive);
            Assert.Equal(project.Handle, hook.PrimaryProjectHandle);
            Assert.Equal(application, hook.ActiveApplicationGuid);
            // A project counts as finished loading only after its lazy library load completes.
            Assert.False(hook.HasProjectFinishedLoading());
            Host.FinishLazyLibraryLoad(project.Handle);
            Assert.True(hook.HasProjectFinishedLoading());
            // The meta object leads back to the very project instance Host returned.
            Assert.Same(project, hook.GetProjectFromMetaObject(hook.GetObjectToRead(unitGuid)));
        }

        [Fact]
        public void ClosingHandlersRunInOrderUntilOneCancels()
        {
            var project = Host.OpenProject();
            var calls = new List<string>();
            EventHandler<ProjectClosingEventArgs> first = (sender, e) => calls.Add("first " + (e.ProjectHandle == project.Handle));
            EventHandler<ProjectClosingEventArgs> cancel = (sender, e) => e.Exception = new CancelledByUserException();
            EventHandler<ProjectClosingEventArgs> last = (sender, e) => calls.Add("last");
            hook.SubscribeToProjectClosing(first);
            hook.SubscribeToProjectClosing(cancel);
            hook.SubscribeToProjectClosing(last);
            try
            {
                // With cancel registered, first runs, cancel stops the close before last is
                // called, and the project stays active.
                project.Close();
                Assert.True(hook.ProjectActive);
                hook.UnsubscribeToProjectClosingEvent(cancel);
                project.Close();
                Assert.False(hook.ProjectActive);
            }
            finally
            {
                // Handlers are removed even if an assertion fails, so none of them reach later
                // tests.
                hook.UnsubscribeToProjectClosingEvent(first);
                hook.UnsubscribeToProjectClosingEvent(cancel);
                hook.UnsubscribeToProjectClosingEvent(last);
            }

            // The first handler ran on both close attempts, and last ran only on the attempt that
            // was not cancelled.
            Assert.Equal(new[] { "first True", "first True", "last" }, calls);
        }

        [Fact]
        public void CloseAllProjectsClosesEveryProject()
        {
            Host.OpenProject();
            Host.OpenProject();

            // Both open projects close, so no project is left active.
            hook.CloseAllProjects();

            Assert.False(hook.ProjectActive);
        }
    }
}
