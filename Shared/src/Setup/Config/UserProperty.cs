using System.Collections.Generic;

namespace Shared.Setup.Config
{

    /// <summary>
    /// One user setting as a key and value. Hide marks a value typed as a password; UserIds keeps
    /// the rows of a user-list prompt so the list can be rebuilt.
    /// </summary>
    public class UserProperty
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool Hide { get; set; }
        public List<ActivationUser> UserIds { get; set; } = new List<ActivationUser>();
    }

}
