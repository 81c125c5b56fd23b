/*
 * Lets callers change the active connection profile and be notified through ProfileSwitched.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client.Profiles;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    /// <summary>
    /// ComVisible(false) keeps this interface hidden from COM.
    /// </summary>
    [ComVisible(false)]
    public interface IConnectionProfileSwitcher
    {
        event EventHandler<SwitchedProfileEventArgs> ProfileSwitched;

        Task<bool> SetActiveProfileAsync(ISeltetecConnectionProfile profile);
    }
}
