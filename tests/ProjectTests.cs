using System;
using _3S.CoDeSys.Core.Objects;
using CodesysHook;
using HostStandIn;
using Xunit;

// The tests share the one static stand-in host, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CodesysHook.Tests
{
    /// <summary>
    /// A programming unit's payload, as an add-in defines one.
    /// </summary>
    public class Unit : IObject, ProgrammerInterface.IProgrammerDefinition,
        _3S.CoDeSys.Core.LanguageModel.ILanguageModelProvider2
    {
        public string Text { get; set; }

        public object Clone() => MemberwiseClone();
    }

    public class ProjectTests
    {
        private readonly ICodesysHook hook = new CodesysHookImplementation();

        [Fact]
        public void ProjectStateFollowsTheOpenProject()
        {
            Assert.False(hook.ProjectActive);
            Assert.False(hook.HasProjectFinishedLoading());

            var project = Host.OpenProject();
            var application = Guid.NewGuid();
            Host.SetActiveApplication(project.Handle, application);
            var unitGuid = Host.AddObject(project.Handle, "PLC_PRG", new Unit());
            try
            {
                Assert.True(hook.ProjectActive);
                Assert.Equal(project.Handle, hook.PrimaryProjectHandle);
                Assert.Equal(application, hook.ActiveApplicationGuid);
                Assert.False(hook.HasProjectFinishedLoading());
                Host.FinishLazyLibraryLoad(project.Handle);
                Assert.True(hook.HasProjectFinishedLoading());
                Assert.Same(project, hook.GetProjectFromMetaObject(hook.GetObjectToRead(unitGuid)));
            }
            finally
            {
                hook.CloseAllProjects();
            }
        }
    }
}
