/*
 * Describes one data package of the payroll program: its logical name and the database entities
 * (tables) that hold its data, each under an entity type such as "Production" or "Shadow". It is
 * part of a package's metadata XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Torderel.Pws.Lug.Bazi.Data;

namespace Torderel.Pws.Lug.Bazi
{
    public class PackageDescription
    {
        [XmlAttribute]
        public string LogicalName { get; set; }

        [XmlArrayItem("Entity")]
        public List<DatabaseEntityDescription> Entities { get; set; }
    }
}
