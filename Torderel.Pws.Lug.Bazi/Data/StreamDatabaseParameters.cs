/*
 * What StreamDatabaseWorkItem copies: the packages, whose tables of one entity type in the source
 * database go into their tables of another entity type in the target database, and where progress
 * goes.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Pws.Lug.Bazi.Data
{
    internal class StreamDatabaseParameters
    {
        public string SourceDatabaseFileName { get; set; }

        public string TargetDatabaseFileName { get; set; }

        public string EntityTypeToStreamFrom { get; set; }

        public string EntityTypeToStreamTo { get; set; }

        public ICollection<PackageDescription> Packages { get; set; }

        public Action<float, string> ProgressBarUpdater { get; set; }
    }
}
