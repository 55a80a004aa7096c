using System;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using CodesysHook;
using HostStandIn;
using ProgrammerInterface;

namespace Example
{
    /// <summary>
    /// The payload of a programming unit, as an add-in defines one.
    /// </summary>
    public class ProgrammingUnit : IObject, IProgrammerDefinition, ILanguageModelProvider2
    {
        public string Text { get; set; }

        public object Clone() => MemberwiseClone();
    }

    public static class Program
    {
        public static void Main()
        {
            // As the host: open a project and fill it.
            var project = Host.OpenProject();
            // The application guid is a fresh one that names none of the objects added below; it
            // only gives the project's ActiveApplication a value to report.
            Host.SetActiveApplication(project.Handle, Guid.NewGuid());
            Host.AddObject(project.Handle, "Device", new DeviceObject());
            var unitGuid = Host.AddObject(project.Handle, "PLC_PRG", new ProgrammingUnit { Text = "x := 1;" });
            Host.AddObject(project.Handle, "Motor", new ProgrammingUnit { Text = "y := 2;" });

            // As an add-in: reach the host through the hook.
            ICodesysHook hook = new CodesysHookImplementation();
            Console.WriteLine($"Project active: {hook.ProjectActive}, handle {hook.PrimaryProjectHandle}, application {hook.ActiveApplicationGuid}");
            foreach (var guid in hook.GetAllObjects())
            {
                Console.WriteLine($"Object {hook.GetMetaObjectStub(guid).Name}: {hook.GetObjectTypeFromProject(hook.PrimaryProjectHandle, guid).Name}");
            }

            Console.WriteLine($"Programming units: {hook.GetAllProgrammers().Length}");
            Console.WriteLine($"16#FF is {hook.GetIECLiteralValue("16#FF")}");

            var unit = hook.GetObject(unitGuid, true);
            ((ProgrammingUnit)unit.Object).Text = "x := 42;";
            hook.CommitAndReleaseObject(unit);
            Console.WriteLine($"PLC_PRG after commit: {((ProgrammingUnit)hook.GetObjectToRead(unitGuid).Object).Text}");

            hook.CloseAllProjects();
        }
    }
}
