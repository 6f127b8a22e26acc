/*
 * The metadata XML that a shuttle package carries for each of its packages: the content type (CSV
 * or the legacy ASC), the version of the metadata format, the kind of package and its description.
 * Example:
 *   <PackageMetadata>
 *     <PackageContentType>CSV</PackageContentType>
 *     <MetadataVersion>3.0</MetadataVersion>
 *     <PackageType>ClientData</PackageType>
 *     <PackageDescription LogicalName="Lohnarten">
 *       <Entities><Entity EntityType="Production" Schema="torderel" TableName="k614" /></Entities>
 *     </PackageDescription>
 *   </PackageMetadata>
 */
namespace Torderel.Pws.Lug.Bazi.Dmt
{
    public class PackageMetadata
    {
        public string PackageContentType { get; set; }

        public string MetadataVersion { get; set; }

        public CompositePackageType PackageType { get; set; }

        public PackageDescription PackageDescription { get; set; }
    }
}
