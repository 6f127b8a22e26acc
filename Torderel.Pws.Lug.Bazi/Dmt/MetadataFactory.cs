/*
 * Reads metadata XML (see PackageMetadata) into its object. Absent or unreadable metadata gives
 * null, which the import treats as a package without metadata.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    internal static class MetadataFactory
    {
        public static T Deserialize<T>(string xml)
            where T : class
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
