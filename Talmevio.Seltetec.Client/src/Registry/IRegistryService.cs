using System.Runtime.CompilerServices;

namespace Talmevio.Seltetec.Client.Registry
{
    /// <summary>
    /// Gives access to registry roots through IRegistryKey so the registry can be replaced in
    /// tests.
    /// </summary>
    public interface IRegistryService
    {
        // *************************************************************************************************************
        // Not a 100% wrapper of RegistryKey and notably missing the static members, but extremely close to it.
        // This class is mostly used to allow for testing of the registry levereging tools such as Autofac and Moq.
        //
        IRegistryKey OpenKey (string name);

        IRegistryKey OpenKey(string name, bool writeable);

        IRegistryKey CurrentUser { get; }

        IRegistryKey LocalMachine { get; }
    }
}
