// Stand-in for the host SDK: a plain in-memory host that lets the library run without the
// programming environment. It is not the host; see README.md.
using System;
using System.Linq;
using _3S.CoDeSys.Core;
using HostStandIn;

namespace _3S.CoDeSys.Core.Objects
{
    #region Contracts

    /// <summary>
    /// An object's payload. It copies itself, so that modification works on a copy.
    /// </summary>
    public interface IObject : ICloneable
    {
    }

    public interface IMetaObjectStub
    {
        Guid ObjectGuid { get; }
        string Name { get; }
        Type ObjectType { get; }
    }

    public interface IMetaObject
    {
        Guid ObjectGuid { get; }
        int ProjectHandle { get; }
        bool IsToModify { get; }
        IObject Object { get; }
    }

    public interface IStructuredView
    {
    }

    public interface IObjectManager
    {
        event ObjectModifiedEventHandler ObjectModified;
        event EventHandler<ProjectClosingEventArgs> ProjectClosing;

        Guid[] GetAllObjects(int projectHandle);
        IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid);
        IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid);
        IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid);

        /// <summary>
        /// With commit the modified copy replaces the stored payload; either way the meta object
        /// is released.
        /// </summary>
        void SetObject(IMetaObject metaObject, bool commit, object data);

        bool IsLoadProjectFinished(int projectHandle, out int percent);
        IStructuredView GetStructuredView(int projectHandle, Guid viewGuid);
    }

    public delegate void ObjectModifiedEventHandler(object sender, ObjectModifiedEventArgs e);

    public class ObjectModifiedEventArgs : EventArgs
    {
        public ObjectModifiedEventArgs(int projectHandle, Guid objectGuid, IMetaObject oldMetaObject,
            IMetaObject newMetaObject)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
            OldMetaObject = oldMetaObject;
            NewMetaObject = newMetaObject;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public IMetaObject OldMetaObject { get; }
        public IMetaObject NewMetaObject { get; }
    }

    public class ProjectClosingEventArgs : EventArgs
    {
        public ProjectClosingEventArgs(int projectHandle)
        {
            ProjectHandle = projectHandle;
        }

        public int ProjectHandle { get; }

        /// <summary>
        /// A handler sets a CancelledByUserException here to keep the project open.
        /// </summary>
        public Exception Exception { get; set; }
    }

    public class InvalidObjectGuidException : Exception
    {
    }

    public class InvalidProjectHandleException : Exception
    {
    }

    #endregion Contracts

    #region Stand-in classes

    internal class ObjectEntry
    {
        internal Guid Guid { get; set; }
        internal string Name { get; set; }
        internal IObject Payload { get; set; }
        internal bool IsCheckedOut { get; set; }
    }

    internal class MetaObjectStub : IMetaObjectStub
    {
        public Guid ObjectGuid { get; set; }
        public string Name { get; set; }
        public Type ObjectType { get; set; }
    }

    internal class MetaObject : IMetaObject
    {
        public Guid ObjectGuid { get; set; }
        public int ProjectHandle { get; set; }
        public bool IsToModify { get; set; }
        public IObject Object { get; set; }
    }

    internal class StructuredView : IStructuredView
    {
        internal int ProjectHandle { get; set; }
    }

    internal class ObjectManager : IObjectManager
    {
        public event ObjectModifiedEventHandler ObjectModified;
        public event EventHandler<ProjectClosingEventArgs> ProjectClosing;

        public Guid[] GetAllObjects(int projectHandle)
        {
            return GetProject(projectHandle).Objects.Select(entry => entry.Guid).ToArray();
        }

        public IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid)
        {
            var entry = GetEntry(projectHandle, objectGuid);
            return new MetaObjectStub { ObjectGuid = objectGuid, Name = entry.Name, ObjectType = entry.Payload.GetType() };
        }

        public IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid)
        {
            var entry = GetEntry(projectHandle, objectGuid);
            return new MetaObject { ObjectGuid = objectGuid, ProjectHandle = projectHandle, Object = entry.Payload };
        }

        public IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid)
        {
            var entry = GetEntry(projectHandle, objectGuid);
            entry.IsCheckedOut = true;
            return new MetaObject
            {
                ObjectGuid = objectGuid, ProjectHandle = projectHandle, IsToModify = true,
                Object = (IObject)entry.Payload.Clone()
            };
        }

        public void SetObject(IMetaObject metaObject, bool commit, object data)
        {
            if (!metaObject.IsToModify)
            {
                throw new InvalidOperationException("The object was not opened for modification.");
            }

            var entry = GetEntry(metaObject.ProjectHandle, metaObject.ObjectGuid);
            ((MetaObject)metaObject).IsToModify = false;
            entry.IsCheckedOut = false;
            if (!commit) { return; }

            var oldMetaObject = GetObjectToRead(metaObject.ProjectHandle, metaObject.ObjectGuid);
            entry.Payload = (IObject)metaObject.Object.Clone();
            ObjectModified?.Invoke(this, new ObjectModifiedEventArgs(metaObject.ProjectHandle,
                metaObject.ObjectGuid, oldMetaObject, GetObjectToRead(metaObject.ProjectHandle, metaObject.ObjectGuid)));
        }

        public bool IsLoadProjectFinished(int projectHandle, out int percent)
        {
            var finished = GetProject(projectHandle).LazyLibraryLoadFinished;
            percent = finished ? 0 : 50;
            return finished;
        }

        public IStructuredView GetStructuredView(int projectHandle, Guid viewGuid)
        {
            return new StructuredView { ProjectHandle = GetProject(projectHandle).Handle };
        }

        internal void RaiseProjectClosing(ProjectClosingEventArgs args)
        {
            ProjectClosing?.Invoke(this, args);
        }

        /// <summary>
        /// The object's entry, or null when the project does not hold it.
        /// </summary>
        internal ObjectEntry Find(int projectHandle, Guid objectGuid)
        {
            return GetProject(projectHandle).Objects.Find(entry => entry.Guid == objectGuid);
        }

        internal static Project GetProject(int projectHandle)
        {
            return (Project)Host.Engine.Projects.GetProjectByHandle(projectHandle)
                   ?? throw new InvalidProjectHandleException();
        }

        private ObjectEntry GetEntry(int projectHandle, Guid objectGuid)
        {
            return Find(projectHandle, objectGuid) ?? throw new InvalidObjectGuidException();
        }
    }

    #endregion Stand-in classes
}
