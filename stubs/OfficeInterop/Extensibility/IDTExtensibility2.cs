// Stand-in for the add-in host interop contract (Extensibility): IDTExtensibility2, ext_ConnectMode, ext_DisconnectMode.
using System;
using System.Runtime.InteropServices;

namespace Extensibility
{
    public enum ext_ConnectMode
    {
        ext_cm_AfterStartup = 0,
        ext_cm_Startup = 1,
        ext_cm_External = 2,
        ext_cm_CommandLine = 3,
        ext_cm_Solution = 4,
        ext_cm_UISetup = 5
    }

    public enum ext_DisconnectMode
    {
        ext_dm_HostShutdown = 0,
        ext_dm_UserClosed = 1,
        ext_dm_UISetupComplete = 2,
        ext_dm_SolutionClosed = 3
    }

    /// <summary>
    /// This GUID is not the host's IDTExtensibility2 IID, so Office calls no method through this
    /// interface.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0201")]
    public interface IDTExtensibility2
    {
        void OnConnection([In, MarshalAs(UnmanagedType.IDispatch)] object Application, [In] ext_ConnectMode ConnectMode, [In, MarshalAs(UnmanagedType.IDispatch)] object AddInInst, [In] ref Array custom);

        void OnDisconnection([In] ext_DisconnectMode RemoveMode, [In] ref Array custom);

        void OnAddInsUpdate([In] ref Array custom);

        void OnStartupComplete([In] ref Array custom);

        void OnBeginShutdown([In] ref Array custom);
    }
}
