/*
 * Event data carrying the new connection profile. The constructor rejects null with
 * ArgumentNullException, so NewProfile is never null.
 */
using System;
using Talmevio.Seltetec.Client.Profiles;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class SwitchedProfileEventArgs : EventArgs
    {
        private readonly ISeltetecConnectionProfile newProfile;

        public ISeltetecConnectionProfile NewProfile
        {
            get { return newProfile; }
        }

        public SwitchedProfileEventArgs(ISeltetecConnectionProfile profile)
        {
            if (profile == null) { throw new ArgumentNullException("profile"); }
            newProfile = profile;
        }
    }
}
