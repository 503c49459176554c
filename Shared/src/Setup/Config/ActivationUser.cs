/*
 * Holds an activation user's id and description for XML; the delete-row command is marked
 * XmlIgnore, so it is not written to or read from XML.
 */
using Shared.Commands;
using System.Xml.Serialization;

namespace Shared.Setup.Config
{

    public class ActivationUser
    {
        public string Id { get; set; }
        public string Description { get; set; }
        [XmlIgnore]
        public TapCommand DeleteRowCommand { get; set; }
    }

}
