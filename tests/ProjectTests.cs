using System;
using CodesysHook;
using HostStandIn;
using Xunit;

namespace CodesysHook.Tests
{
    public class ProjectTests : HostTest
    {
        [Fact]
        public void ProjectStateFollowsTheOpenProject()
        {
            Assert.False(hook.ProjectActive);
            Assert.False(hook.HasProjectFinishedLoading());

            var project = Host.OpenProject();
            var application = Guid.NewGuid();
            Host.SetActiveApplication(project.Handle, application);
            var unitGuid = Host.AddObject(project.Handle, "PLC_PRG", new Unit());

            Assert.True(hook.ProjectActive);
            Assert.Equal(project.Handle, hook.PrimaryProjectHandle);
            Assert.Equal(application, hook.ActiveApplicationGuid);
            Assert.False(hook.HasProjectFinishedLoading());
            Host.FinishLazyLibraryLoad(project.Handle);
            Assert.True(hook.HasProjectFinishedLoading());
            Assert.Same(project, hook.GetProjectFromMetaObject(hook.GetObjectToRead(unitGuid)));
        }
    }
}
