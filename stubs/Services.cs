// Stand-in for the host SDK: a plain in-memory host that lets the library run without the
// programming environment. It is not the host; see README.md.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.InputAssistant;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.VisualElem;

namespace _3S.CoDeSys.Core.Components
{
    /// <summary>
    /// Makes the host's components by their type guid and hands out its system instances.
    /// </summary>
    public class ComponentManager
    {
        private static readonly Dictionary<Guid, Func<object>> Components = new Dictionary<Guid, Func<object>>
        {
            [new Guid("{D2F02EDB-8505-46aa-A9FA-C12B12910F74}")] = () => new InputAssistantService(),
            [new Guid("{f1e9e0a3-ff36-47aa-9f82-1e6c226a5792}")] = () => new InputAssistantCategory(),
            [new Guid("{0cef452a-c855-491e-ad97-5015dfb06869}")] = () => new InputAssistantCategory(),
            [new Guid("{C089B9CC-F170-4570-8EC0-F6ACF1116D4C}")] = () => new VisualElemCreatorFactory(),
            [new Guid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}")] = () => new ManagedLibraryManager()
        };

        public static ComponentManager Singleton { get; } = new ComponentManager();

        public InstanceFactory InstanceFactory { get; } = new InstanceFactory();

        public object CreateInstance(Guid typeGuid)
        {
            return Components.TryGetValue(typeGuid, out var create)
                ? create()
                : throw new ArgumentException("No component is registered under " + typeGuid + ".");
        }
    }

    public class InstanceFactory
    {
        private readonly Dictionary<string, object> systemInstances = new Dictionary<string, object>
        {
            [typeof(ILibraryLoader).FullName] = new LibraryLoader(),
            [typeof(IDeviceRepository).FullName] = new DeviceRepository()
        };

        public object GetSystemInstance(string interfaceFullName)
        {
            return systemInstances[interfaceFullName];
        }
    }
}

namespace _3S.CoDeSys.InputAssistant
{
    public interface IInputAssistantService
    {
    }

    public interface IInputAssistantCategory
    {
    }

    internal class InputAssistantService : IInputAssistantService
    {
    }

    internal class InputAssistantCategory : IInputAssistantCategory
    {
    }
}

namespace _3S.CoDeSys.VisualElem
{
    public interface IVisualElemCreatorFactory
    {
    }

    internal class VisualElemCreatorFactory : IVisualElemCreatorFactory
    {
    }
}

namespace _3S.CoDeSys.LibManObject
{
    public interface IManagedLibraryManager
    {
    }

    public interface ILibraryLoader
    {
    }

    internal class ManagedLibraryManager : IManagedLibraryManager
    {
    }

    internal class LibraryLoader : ILibraryLoader
    {
    }
}

namespace _3S.CoDeSys.Core.Device
{
    public interface IDeviceRepository
    {
    }

    public interface IDeviceIdentification
    {
        int Type { get; }
        string Id { get; }
        string Version { get; }
    }

    internal class DeviceRepository : IDeviceRepository
    {
    }

    public class DeviceIdentification : IDeviceIdentification
    {
        public int Type { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
    }
}

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceObject : IObject
    {
    }

    /// <summary>
    /// The payload of a device object.
    /// </summary>
    public class DeviceObject : IDeviceObject
    {
        public object Clone() => MemberwiseClone();
    }
}
