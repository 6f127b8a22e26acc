/*
 * One database table of a package: the entity type it serves as, its schema and its table name.
 */
using System.Xml.Serialization;

namespace Torderel.Pws.Lug.Bazi.Data
{
    public class DatabaseEntityDescription
    {
        [XmlAttribute]
        public string EntityType { get; set; }

        [XmlAttribute]
        public string Schema { get; set; }

        [XmlAttribute]
        public string TableName { get; set; }
    }
}
