/*
 * Checks how the hook hands language models to the Host build step, converts IEC literals, and
 * reads libraries, signatures and scanners. Model state is read back through
 * Host.ActiveLanguageModels after Host.Compile or after direct activation, and removal by object
 * guid drops a single model.
 */
using System;
using System.Collections.Generic;
using HostStandIn;
using Xunit;

namespace CodesysHook.Tests
{
    public class LanguageModelTests : HostTest
    {
        [Fact]
        public void CompileActivatesProgrammingUnitModelsWhileAProviderIsRegistered()
        {
            // Two units that provide a language model and one that does not; the provider itself
            // is never added to the project.
            var project = Host.OpenProject();
            var first = new Unit();
            var second = new Unit();
            Host.AddObject(project.Handle, "First", first);
            Host.AddObject(project.Handle, "Second", second);
            Host.AddObject(project.Handle, "Plain", new PlainUnit());
            var provider = new Unit();

            hook.AddLanguageModelToPreBuildEvent(provider);
            Host.Compile();
            // While the provider is registered, a compile activates the models of the project's
            // units that provide one, in the order they were added, and leaves out the plain unit.
            Assert.Equal(new[] { first, second }, Host.ActiveLanguageModels);

            hook.RemoveLanguageModelFromPreBuildEvent(provider);
            Host.Compile();
            // After the provider is removed, a compile leaves no active models.
            Assert.Empty(Host.ActiveLanguageModels);

            hook.AddLanguageModelToPreBuildEvent(provider);
            Host.Compile();
            hook.RemoveLanguageModelFromPreBuildEvent(provider);
            // Removing the provider after a compile does not clear the models that compile
            // activated.
            Assert.Equal(new[] { first, second }, Host.ActiveLanguageModels);
        }

        [Fact]
        public void ModelsAreActivatedDirectlyAndRemovedByObject()
        {
            var project = Host.OpenProject();
            var first = new Unit();
            var second = new Unit();
            var firstGuid = Host.AddObject(project.Handle, "First", first);
            Host.AddObject(project.Handle, "Second", second);

            hook.ActivateLanguageModel(first);
            hook.ActivateLanguageModel(second);
            // Removing by object guid drops only that object's model.
            hook.RemoveObjectLanguageModel(firstGuid);

            Assert.Equal(new[] { second }, Host.ActiveLanguageModels);
        }

        [Fact]
        public void IecLiteralsAreConverted()
        {
            // 16#FF converts to "255" and TRUE to "True"; a plain identifier gives null, as does
            // 16#1_0000_0000_0000_0000, which needs more than 64 bits.
            Assert.Equal("255", hook.GetIECLiteralValue("16#FF"));
            Assert.Equal("True", hook.GetIECLiteralValue("TRUE"));
            Assert.Null(hook.GetIECLiteralValue("motor"));
            Assert.Null(hook.GetIECLiteralValue("16#1_0000_0000_0000_0000"));
        }

        [Fact]
        public void LibrariesSignaturesAndScannersComeFromTheHost()
        {
            var project = Host.OpenProject();
            var library = Guid.NewGuid();
            var first = Host.LoadLibrary(project.Handle, library, "Add", "Sub", "Add");
            var second = Host.LoadLibrary(project.Handle, Guid.NewGuid(), "Add");

            // Contexts come back in load order; the first library lists Add twice, so the name
            // lookup finds two signatures there and none for Mul.
            Assert.Equal(new[] { first, second }, hook.GetLibraryContexts());
            Assert.Equal(2, hook.FindSignaturesByName(library, "Add").Length);
            Assert.Empty(hook.FindSignaturesByName(library, "Mul"));
            // The scanner is expected to hold the identifier text unchanged as its input.
            Assert.Equal("a, b", hook.GetScannerForIdentifier("a, b").Input);
        }

        [Fact]
        public void LazyLibraryLoadHandlerRunsUntilRemoved()
        {
            var first = Host.OpenProject();
            var second = Host.OpenProject();
            var calls = new List<object>();
            EventHandler handler = (sender, e) => calls.Add(sender);

            hook.LazyLibraryLoadFinishedNotification(handler);
            Host.FinishLazyLibraryLoad(first.Handle);
            Host.FinishLazyLibraryLoad(second.Handle);
            hook.RemoveLazyLibraryLoadNotification(handler);
            Host.FinishLazyLibraryLoad(first.Handle);

            // The handler runs once per finished load in either open project, and not at all after
            // it is removed.
            Assert.Equal(2, calls.Count);
        }
    }
}
