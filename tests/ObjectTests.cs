/*
 * Covers how the hook lists, looks up, locks and commits objects across the projects that Host
 * opens. Calls that take no project handle are expected to use the primary project, the first one
 * opened in these tests, while the overloads that take a handle reach the others. GetObject with
 * true hands out a modifiable copy that holds the object until CommitAndReleaseObject or
 * ReleaseObjectWithoutCommitting is called. Only committing such a copy changes what later reads
 * return and raises the object-modified event.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using HostStandIn;
using Xunit;

namespace CodesysHook.Tests
{
    public class ObjectTests : HostTest
    {
        [Fact]
        public void ObjectsAreListedAndIdentifiedPerProject()
        {
            var primary = Host.OpenProject();
            var other = Host.OpenProject();
            var device = Host.AddObject(primary.Handle, "Device", new DeviceObject());
            var unit = Host.AddObject(primary.Handle, "Shared", new Unit());
            var otherUnit = Host.AddObject(other.Handle, "Shared", new Unit());
            Host.AddObject(other.Handle, "shared", new Unit());

            // Without a handle, only the primary project's objects are listed, in the order they
            // were added.
            Assert.Equal(new[] { device, unit }, hook.GetAllObjects());
            Assert.Equal(otherUnit, hook.GetAllObjects(other.Handle)[0]);
            Assert.Equal(typeof(DeviceObject), hook.GetObjectTypeFromProject(primary.Handle, device));
            Assert.Equal("Shared", hook.GetMetaObjectStub(unit).Name);
            // Each project holding an object named "Shared" is expected to contribute its handle
            // once, in the order the projects were opened.
            Assert.Equal(new[] { primary.Handle, other.Handle }, hook.GetProjectHandleOfObject("Shared"));
        }

        [Fact]
        public void ModifiedCopiesAreCommittedOrReleased()
        {
            var primary = Host.OpenProject();
            var other = Host.OpenProject();
            var unit = Host.AddObject(primary.Handle, "PLC_PRG", new Unit { Text = "old" });
            var otherUnit = Host.AddObject(other.Handle, "Motor", new Unit { Text = "motor" });
            Assert.Equal("motor", ((Unit)hook.GetObject(otherUnit, false).Object).Text);

            var copy = hook.GetObject(unit, true);
            ((Unit)copy.Object).Text = "dropped";
            // While the modifiable copy is out, ReadWriteAccess reports false for the object.
            Assert.False(hook.ReadWriteAccess(unit));
            // Releasing without committing drops the edit and frees the object, so the read still
            // sees "old".
            hook.ReleaseObjectWithoutCommitting(copy);
            Assert.True(hook.ReadWriteAccess(unit));
            Assert.Equal("old", ((Unit)hook.GetObjectToRead(unit).Object).Text);

            copy = hook.GetObject(unit, true);
            ((Unit)copy.Object).Text = "new";
            // Committing writes the edit back and frees the object again.
            hook.CommitAndReleaseObject(copy);
            Assert.Equal("new", ((Unit)hook.GetObjectToRead(unit).Object).Text);
            Assert.True(hook.ReadWriteAccess(unit));
        }

        [Fact]
        public void ProgrammingUnitsAreFoundInAllOrOneProject()
        {
            var primary = Host.OpenProject();
            var other = Host.OpenProject();
            var unit = Host.AddObject(primary.Handle, "PLC_PRG", new Unit());
            var plain = Host.AddObject(primary.Handle, "Plain", new PlainUnit());
            Host.AddObject(primary.Handle, "Device", new DeviceObject());
            var otherUnit = Host.AddObject(other.Handle, "Motor", new Unit());

            // GetAllProgrammers spans every open project and includes the unit without a language
            // model, but not the device.
            Assert.Equal(new[] { unit, plain, otherUnit },
                Array.ConvertAll(hook.GetAllProgrammers(), meta => meta.ObjectGuid));
            Assert.Equal(otherUnit, Assert.Single(hook.GetProgrammersInProject(other.Handle)).ObjectGuid);
        }

        [Fact]
        public void ObjectModifiedHandlerSeesCommitsUntilRemoved()
        {
            var project = Host.OpenProject();
            var first = Host.AddObject(project.Handle, "First", new Unit { Text = "a" });
            var second = Host.AddObject(project.Handle, "Second", new Unit { Text = "b" });
            var changes = new List<string>();
            ObjectModifiedEventHandler handler = (sender, e) =>
                changes.Add(((Unit)e.OldMetaObject.Object).Text + ">" + ((Unit)e.NewMetaObject.Object).Text);

            // The handler gets the old and the new meta object of each commit; the commit after
            // removal is not seen.
            hook.ObjectModifiedEvent(handler);
            Commit(first, "a2");
            Commit(second, "b2");
            hook.RemoveObjectModifiedEvent(handler);
            Commit(first, "a3");

            Assert.Equal(new[] { "a>a2", "b>b2" }, changes);
        }

        [Fact]
        public void WithoutAProjectOrAKnownObjectNothingIsFound()
        {
            // With no project open, GetAllObjects returns one Guid.Empty rather than an empty
            // array, and the other lookups give null or false.
            Assert.Equal(new[] { Guid.Empty }, hook.GetAllObjects());
            Assert.Null(hook.GetMetaObjectStub(Guid.NewGuid()));
            Assert.Null(hook.StructuredView);
            Assert.Null(hook.FindSignaturesByName(Guid.NewGuid(), "Add"));
            Assert.Null(hook.OnlineDeviceStub);
            Assert.False(hook.ReadWriteAccess(Guid.NewGuid()));

            var project = Host.OpenProject();
            Host.AddObject(project.Handle, "PLC_PRG", new Unit());
            Assert.Null(hook.GetObjectToRead(Guid.NewGuid()));
            Assert.Null(hook.GetObjectTypeFromProject(project.Handle, Guid.NewGuid()));
            // A handle that matches no open project gives an empty list.
            Assert.Empty(hook.GetProgrammersInProject(project.Handle + 1));
        }

        [Fact]
        public void CommittingAnObjectReadWithoutModifyChangesNothing()
        {
            var project = Host.OpenProject();
            var unit = Host.AddObject(project.Handle, "PLC_PRG", new Unit());
            var modified = 0;
            ObjectModifiedEventHandler handler = (sender, e) => modified++;
            hook.ObjectModifiedEvent(handler);

            // Committing an object fetched with false, and releasing one fetched through
            // GetObjectToRead, are expected to raise no modified event and leave the object
            // writable.
            hook.CommitAndReleaseObject(hook.GetObject(unit, false));
            hook.ReleaseObjectWithoutCommitting(hook.GetObjectToRead(unit));
            hook.RemoveObjectModifiedEvent(handler);

            Assert.Equal(0, modified);
            Assert.True(hook.ReadWriteAccess(unit));
        }

        /// <summary>
        /// Fetches a modifiable copy, sets its text and commits it in one step, so that each call
        /// raises one modified event.
        /// </summary>
        private void Commit(Guid identifier, string text)
        {
            var copy = hook.GetObject(identifier, true);
            ((Unit)copy.Object).Text = text;
            hook.CommitAndReleaseObject(copy);
        }
    }
}
