/*
 * What one import run needs: the shuttle package it reads (its path decides the legacy .dmt rule),
 * the target database and the entity type to import into, the number of productivities for the
 * progress and where progress goes. Every package that the import rejects is reported in Messages.
 */
using System;
using System.Collections.Generic;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    public class ImportParameters
    {
        public string ImportSourcePath { get; set; }

        public string TargetDatabaseFileName { get; set; }

        public string EntityTypeToImport { get; set; }

        public int NumberOfProductivities { get; set; }

        public Action<float, string> ProgressBarUpdater { get; set; }

        public IList<string> Messages { get; } = new List<string>();
    }
}
