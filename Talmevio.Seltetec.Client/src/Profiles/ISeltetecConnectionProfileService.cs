/*
 * Manages the set of connection profiles: create, update, delete, list, look up by name, and track
 * which profile is active.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Client.Profiles
{
    public interface ISeltetecConnectionProfileService
    {
        ISeltetecConnectionProfile ActiveProfile { get; set; }

        Boolean AllowUserProfiles { get; }

        void CreateProfile(ISeltetecConnectionProfile profile);

        void UpdateProfile(ISeltetecConnectionProfile profile);

        void DeleteProfile(ISeltetecConnectionProfile profile);

        IList<ISeltetecConnectionProfile> GetProfiles();

        ISeltetecConnectionProfile GetProfile(string name);

        void Initialize();
    }
}
