/*
 * Exercises the hook's event subscriptions, console prompts, service accessors, view lookups and
 * device-replacement command by changing state through Host and then checking what the hook
 * reports or which of the test's handlers ran. Each test starts with no project open and no main
 * window, because HostTest.Dispose closes both after every test. Hook properties that need a
 * project or a frame therefore read as null until the test opens one. Each test that subscribes a
 * handler also removes it before it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.InputAssistant;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.NavigatorControl;
using _3S.CoDeSys.VisualElem;
using HostStandIn;
using Xunit;

namespace CodesysHook.Tests
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh hook from HostTest.
    /// </summary>
    public class HostServiceTests : HostTest
    {
        /// <summary>
        /// View type guids that Host.OpenView files views under; the hook's devices and POU
        /// navigators and its program-editor check are expected to find views by these values.
        /// </summary>
        private static readonly Guid DevicesView = new Guid("d9b2b2cc-ea99-4c3b-aa42-1e5c49e65b84");
        private static readonly Guid PouView = new Guid("21af5390-2942-461a-bf89-951aaf6999f1");
        private static readonly Guid ProgrammingUnitView = new Guid("{CEBDD9C7-C017-4D14-96DD-E1B6C6580424}");
        /// <summary>
        /// The command guid a command-executing handler is expected to see whenever ReplaceDevice
        /// actually runs its command.
        /// </summary>
        private static readonly Guid ReplaceDeviceCommand = new Guid("{361c88a2-559e-4893-9fc5-c2fc635dcbc4}");

        [Fact]
        public void OnlineDeviceAndLoginEventsFollowTheConnection()
        {
            // Two devices let the handlers tell from ObjectGuid which one an event was for; each
            // handler records "in" or "out" plus whether it was the second device.
            var project = Host.OpenProject();
            var first = Host.AddObject(project.Handle, "First", new DeviceObject());
            var second = Host.AddObject(project.Handle, "Second", new DeviceObject());
            var events = new List<string>();
            AfterDeviceLoginEventHandler login = (sender, e) => events.Add("in " + (e.ObjectGuid == second));
            AfterDeviceLogoutEventHandler logout = (sender, e) => events.Add("out " + (e.ObjectGuid == second));
            // Before any login there is no online device.
            Assert.Null(hook.OnlineDeviceStub);

            hook.SubscribeToLoginAndLogoutEvents(login, logout);
            Host.LogIn(second);
            // After login the hook reports the logged-in device as online, and GetOnlineDevice
            // finds it connected.
            Assert.Equal(second, hook.OnlineDeviceStub.ObjectGuid);
            Assert.True(hook.GetOnlineDevice(second).IsConnected);
            Host.LogOut(second);
            Assert.Null(hook.OnlineDeviceStub);
            // After removal, logins no longer reach the handlers, yet the online device still
            // follows the latest login: logging in second and then first leaves first online.
            hook.RemoveLoginAndLogoutEvents(login, logout);
            Host.LogIn(second);
            Host.LogIn(first);
            Assert.Equal(first, hook.OnlineDeviceStub.ObjectGuid);
            Host.LogOut(first);
            Host.LogOut(second);

            // Only the login and logout from before removal were recorded, both for the second
            // device.
            Assert.Equal(new[] { "in True", "out True" }, events);
        }

        [Fact]
        public void UserIsToldEachTextAndAsked()
        {
            // Console output and input are swapped so the alerts can be read back and the prompts
            // answered; finally restores the originals even if an assertion fails.
            var output = new StringWriter();
            var (oldOut, oldIn) = (Console.Out, Console.In);
            Console.SetOut(output);
            // Only two answer lines for three prompts: the first prompt is expected to take "yes"
            // and return Yes, the second to return its passed default No, and the third its
            // default Cancel.
            Console.SetIn(new StringReader("yes\nok\n"));
            try
            {
                hook.AlertUserToError("broken");
                hook.AlertUserToWarning("careful");
                hook.AlertUserToInformation("done");
                Assert.Equal(PromptResult.Yes, hook.AlertUserToPrompt("Go?", PromptChoice.YesNo, PromptResult.No));
                Assert.Equal(PromptResult.No, hook.AlertUserToPrompt("Go?", PromptChoice.YesNo, PromptResult.No));
                Assert.Equal(PromptResult.Cancel, hook.AlertUserToPrompt("Go?", PromptChoice.OKCancel, PromptResult.Cancel));
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }

            // Each alert is expected on the console, prefixed by its kind.
            Assert.Contains("Error: broken", output.ToString());
            Assert.Contains("Warning: careful", output.ToString());
            Assert.Contains("Information: done", output.ToString());
        }

        [Fact]
        public void HostServicesAreHandedOut()
        {
            // An open project is needed before the services below are read.
            Host.OpenProject();

            Assert.IsAssignableFrom<IInputAssistantService>(hook.InputAssistantService);
            Assert.IsAssignableFrom<IInputAssistantCategory>(hook.FunctionBlockAssistantCategory);
            Assert.IsAssignableFrom<IInputAssistantCategory>(hook.LibraryFunctionBlockAssistantCategory);
            Assert.IsAssignableFrom<IVisualElemCreatorFactory>(hook.VisualElementFactory);
            Assert.IsAssignableFrom<IManagedLibraryManager>(hook.CreateLibraryManager());
            // The library loader and device repository are each expected to be the same instance
            // on every read.
            Assert.Same(hook.LibraryLoader, hook.LibraryLoader);
            Assert.Same(hook.DeviceRepository, hook.DeviceRepository);
            Assert.Same(SystemInstances.ObjectMgr, hook.ObjectManager);
            Assert.NotNull(hook.ConverterToIEC);
            Assert.NotNull(hook.ConverterFromIEC);
            Assert.NotNull(hook.StructuredView);
            // Frame stays null until a view is opened, then is the engine's main frame.
            Assert.Null(hook.Frame);
            Host.OpenView(PouView, ViewVisibility.Visible);
            Assert.Same(SystemInstances.Engine.Frame, hook.Frame);
        }

        [Fact]
        public void ViewsAreFoundInTheMainWindow()
        {
            // Two views are opened under the devices type and one under the POU type; only the
            // second devices view and the POU view carry node guids.
            Host.OpenView(DevicesView, ViewVisibility.Visible);
            var devices = Host.OpenView(DevicesView, ViewVisibility.Visible, Guid.NewGuid());
            var pou = Host.OpenView(PouView, ViewVisibility.Visible, Guid.NewGuid(), Guid.NewGuid());

            // The navigator lookups skip the first devices view, which has no nodes, and return
            // the views that hold nodes.
            Assert.Same(devices, hook.DevicesNavigatorControl);
            Assert.Same(pou, hook.PouNavigatorControl);
            // Guid.Empty is expected to return all three views whatever their type, while
            // DevicesView returns only its two.
            Assert.Equal(3, hook.GetViews(Guid.Empty).Length);
            Assert.Equal(2, hook.GetViews(DevicesView).Length);
            Assert.False(hook.ProgramEditorIsOpen());
            // The program editor counts as open only when a programming-unit view is visible; a
            // hidden one is not enough.
            Host.OpenView(ProgrammingUnitView, ViewVisibility.Hidden);
            Assert.False(hook.ProgramEditorIsOpen());
            Host.OpenView(ProgrammingUnitView, ViewVisibility.Visible);
            Assert.True(hook.ProgramEditorIsOpen());
        }

        [Fact]
        public void NavigatorsNeedAMainWindowAndNodes()
        {
            // With no main window, navigators are null and GetViews returns null rather than an
            // empty array.
            Assert.Null(hook.DevicesNavigatorControl);
            Assert.Null(hook.PouNavigatorControl);
            Assert.Null(hook.GetViews(DevicesView));

            // Views opened without node guids still yield no navigator.
            Host.OpenView(DevicesView, ViewVisibility.Visible);
            Host.OpenView(PouView, ViewVisibility.Visible);
            Assert.Null(hook.DevicesNavigatorControl);
            Assert.Null(hook.PouNavigatorControl);
        }

        [Fact]
        public void CommandHandlerSeesCommandsUntilRemoved()
        {
            // ReplaceDevice only runs its command while a project is open.
            Host.OpenProject();
            var commands = new List<Guid>();
            EventHandler<CommandExecutingEventArgs> handler = (sender, e) => commands.Add(e.CommandGuid);
            var device = new DeviceIdentification { Type = 4096, Id = "0000 0001", Version = "1.0" };

            // Two replacements happen while subscribed and one after unsubscribing, so exactly two
            // command guids are expected.
            hook.SubscribeToCommandExecutingEvent(handler);
            hook.ReplaceDevice(device, Guid.NewGuid());
            hook.ReplaceDevice(device, Guid.NewGuid());
            hook.UnsubscribeFromCommandExecutingEvent(handler);
            hook.ReplaceDevice(device, Guid.NewGuid());

            Assert.Equal(new[] { ReplaceDeviceCommand, ReplaceDeviceCommand }, commands);
        }

        [Fact]
        public void ReplaceDeviceExecutesTheCommandWithItsArguments()
        {
            // Of the four ReplaceDevice calls below, only the one with a project open, a non-empty
            // slot and a non-null device is expected to execute the command.
            var arguments = new List<string[]>();
            EventHandler<CommandExecutingEventArgs> handler = (sender, e) => arguments.Add(e.Arguments);
            var device = new DeviceIdentification { Type = 4096, Id = "0000 0001", Version = "1.0" };
            var slot = Guid.NewGuid();
            hook.SubscribeToCommandExecutingEvent(handler);

            hook.ReplaceDevice(device, slot);
            var project = Host.OpenProject();
            hook.ReplaceDevice(device, Guid.Empty);
            hook.ReplaceDevice(null, slot);
            hook.ReplaceDevice(device, slot);
            hook.UnsubscribeFromCommandExecutingEvent(handler);

            // The command's arguments are the project handle, the device type, id and version, and
            // the slot guid, each as a string.
            Assert.Equal(new[] { project.Handle.ToString(), "4096", "0000 0001", "1.0", slot.ToString() },
                Assert.Single(arguments));
        }

        [Fact]
        public void ANullLoginHandlerHooksNeither()
        {
            // A null login handler paired with a real logout handler is expected to hook neither
            // of them, so the logout below is never counted.
            var project = Host.OpenProject();
            var device = Host.AddObject(project.Handle, "Device", new DeviceObject());
            var logouts = 0;
            AfterDeviceLogoutEventHandler logout = (sender, e) => logouts++;

            hook.SubscribeToLoginAndLogoutEvents(null, logout);
            Host.LogIn(device);
            Host.LogOut(device);
            // Removing the same pair, null included, is expected to pass without failing.
            hook.RemoveLoginAndLogoutEvents(null, logout);

            Assert.Equal(0, logouts);
        }
    }
}
