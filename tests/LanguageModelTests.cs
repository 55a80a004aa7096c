using System;
using HostStandIn;
using Xunit;

namespace CodesysHook.Tests
{
    public class LanguageModelTests : HostTest
    {
        [Fact]
        public void CompileActivatesProgrammingUnitModelsWhileAProviderIsRegistered()
        {
            var project = Host.OpenProject();
            var first = new Unit();
            var second = new Unit();
            Host.AddObject(project.Handle, "First", first);
            Host.AddObject(project.Handle, "Second", second);
            Host.AddObject(project.Handle, "Plain", new PlainUnit());
            var provider = new Unit();

            hook.AddLanguageModelToPreBuildEvent(provider);
            Host.Compile();
            Assert.Equal(new[] { first, second }, Host.ActiveLanguageModels);

            hook.RemoveLanguageModelFromPreBuildEvent(provider);
            Host.Compile();
            Assert.Empty(Host.ActiveLanguageModels);

            hook.AddLanguageModelToPreBuildEvent(provider);
            Host.Compile();
            hook.RemoveLanguageModelFromPreBuildEvent(provider);
            Assert.Equal(new[] { first, second }, Host.ActiveLanguageModels);
        }
    }
}
