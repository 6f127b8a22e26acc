/*
 * Stand-in for the data-migration framework's shuttle content: one data stream of a package, with
 * the package's metadata XML (null when the package has none) and its data file.
 */
using System.IO;

namespace Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent
{
    public class DataStreamContent
    {
        private readonly string dataFile;

        public DataStreamContent(string packageName, int streamIndex, string additionalMetaInformation, string dataFile)
        {
            PackageName = packageName;
            StreamIndex = streamIndex;
            AdditionalMetaInformation = additionalMetaInformation;
            this.dataFile = dataFile;
        }

        public string PackageName { get; }

        public int StreamIndex { get; }

        public string AdditionalMetaInformation { get; }

        public Stream CreateReadableStream()
        {
            return File.OpenRead(this.dataFile);
        }
    }
}
