using System;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using HostStandIn;
using ProgrammerInterface;
using Xunit;

// The tests share the one static stand-in host, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CodesysHook.Tests
{
    /// <summary>
    /// A programming unit's payload that provides a language model, as an add-in defines one.
    /// </summary>
    public class Unit : IObject, IProgrammerDefinition, ILanguageModelProvider2
    {
        public string Text { get; set; }

        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// A programming unit's payload without a language model.
    /// </summary>
    public class PlainUnit : IObject, IProgrammerDefinition
    {
        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Reaches the host as an add-in does, and leaves it as it was found: every project closed and
    /// no main window.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly ICodesysHook hook = new CodesysHookImplementation();

        public void Dispose()
        {
            hook.CloseAllProjects();
            Host.CloseMainWindow();
        }
    }
}
