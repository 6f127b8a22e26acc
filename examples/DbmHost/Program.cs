/*
 * The data-migration host's calls into the Bazi module (004), one command per job:
 *   createdb DIR SCRIPT                                   make the SQLite databases of a script
 *   runtime SETTINGS                                      runtime configuration as work items get it
 *   export SETTINGS                                       export configuration
 *   stream SETTINGS PACKAGES SOURCE TARGET FROM TO [NAME...]  copy packages between databases
 *   import SETTINGS SHUTTLE TARGET ENTITYTYPE              import a shuttle package
 *   dialog SHUTTLE                                        productivities the import dialogs list
 *   select SETTINGS PACKAGES NAME PACKAGETYPE CLIENT      export selector commands of a package
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Pws.Basis.Dbm.Interface.UI.Import;
using Torderel.Pws.Lug.Bazi;
using Torderel.Pws.Lug.Bazi.Data;
using Torderel.Pws.Lug.Bazi.Dmt;

namespace DbmHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: see README.md, section \"Data-migration host (004)\"");
                return 2;
            }

            try
            {
                // Main creates the work item and disposes it on both paths. A job that throws has
                // it disposed before the catch block prints anything.
                using (var workItem = new WorkItem())
                {
                    Run(workItem, args);
                }

                return 0;
            }
            catch (Exception ex)
            {
                // Walks the InnerException chain so that the causes behind a wrapper exception are
                // printed as well. Each level gets one line with the type name, then the message.
                for (var e = ex; e != null; e = e.InnerException)
                {
                    Console.Error.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
                }

                return 1;
            }
        }

        private static void Run(WorkItem workItem, string[] args)
        {
            // The stream and import jobs share this progress callback. The fraction is formatted
            // with P0 in a field at least four characters wide, so 0.25 shows as 25 percent,
            // written in the current culture's style.
            Action<float, string> progress = (fraction, text) => Console.WriteLine("[{0,4:P0}] {1}", fraction, text);
            switch (args[0])
            {
                case "createdb":
                    CreateDatabases(args[1], args[2]);
                    break;
                case "runtime":
                    // Configure is given the work item and the SETTINGS path. This job reads only
                    // the Bulk part of the runtime configuration it returns.
                    var bulk = Facade.Configure(workItem, args[1]).RuntimeConfiguration.Bulk;
                    Console.WriteLine("bulk batch size {0} rows, timeout {1} s", bulk.BatchSizeInRows, bulk.TimeoutInSeconds);
                    break;
                case "export":
                    var export = Facade.Configure(workItem, args[1]).ExportConfiguration;
                    export.Selectors.ToList().ForEach(s => Console.WriteLine("selector {0}: type {1}", s.Name, s.TypeKey));
                    Console.WriteLine("default selector {0}", export.DefaultSelector.Selector.Name);
                    // Flattens the packages into pairs of package logical name and selector use,
                    // so that each line names its package. A use whose EntityType is null prints
                    // "(any)".
                    export.Packages.SelectMany(p => p.Selectors.Select(u => Tuple.Create(p.LogicalName, u))).ToList().ForEach(
                        t => Console.WriteLine("package {0}, entity type {1}: selector {2}", t.Item1, t.Item2.EntityType ?? "(any)", t.Item2.Selector.Name));
                    break;
                case "stream":
                    // The result of Configure is not kept here, nor in the import and select jobs.
                    // Those calls exist so that the later calls see the work item after Configure
                    // has run on it.
                    Facade.Configure(workItem, args[1]);
                    // Package names come after the six fixed arguments. With none given, every
                    // package read from PACKAGES is streamed. Otherwise only packages whose
                    // logical name is listed are streamed: "stream s p a b X Y Foo" keeps Foo
                    // alone, and listed names that match no package are ignored.
                    var names = args.Skip(7).ToList();
                    Facade.Stream(workItem, new StreamDatabaseParameters
                    {
                        Packages = ReadPackages(args[2]).Where(p => names.Count == 0 || names.Contains(p.LogicalName)).ToList(),
                        SourceDatabaseFileName = args[3],
                        TargetDatabaseFileName = args[4],
                        EntityTypeToStreamFrom = args[5],
                        EntityTypeToStreamTo = args[6],
                        ProgressBarUpdater = progress,
                    });
                    break;
                case "import":
                    Facade.Configure(workItem, args[1]);
                    // The shuttle path is made absolute and loses any trailing separator, so
                    // "pkg/" becomes the full path ending in "pkg". NumberOfProductivities is the
                    // count of entries ShuttleFile.Read returns for the folder.
                    var parameters = new ImportParameters
                    {
                        ImportSourcePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(args[2])),
                        TargetDatabaseFileName = args[3],
                        EntityTypeToImport = args[4],
                        NumberOfProductivities = ShuttleFile.Read(args[2]).Count,
                        ProgressBarUpdater = progress,
                    };
                    // PrepareImport gets the parameters before the import service is added and
                    // run. The same object is read again afterwards for its Messages.
                    Facade.PrepareImport(workItem, parameters);
                    // AddNew creates the import service inside the work item. The value Import
                    // returns is printed as the number of productivities imported.
                    var imported = workItem.Items.AddNew<ImportDataService>().Import(args[2]);
                    parameters.Messages.ToList().ForEach(Console.WriteLine);
                    Console.WriteLine("{0} productivities imported", imported);
                    break;
                case "dialog":
                    // Both dialog behaviours are applied to the same productivities with the same
                    // component id. The two output lines therefore differ only by each behaviour's
                    // predicate and title.
                    var productivities = ShuttleFile.Read(args[1]).Select(c => c.Productivity).ToList();
                    foreach (var behaviour in new DefaultDbmImportDialogBehaviour[] { new ImportDialogBehaviour(workItem), new ImportDialogChanceryBehaviour(workItem) })
                    {
                        var listed = productivities.Where(behaviour.GetProductivityPredicate(Facade.GetComponentId()));
                        Console.WriteLine("{0} ({1}): {2}", behaviour.GetDialogTitle(), behaviour.GetType().Name, string.Join(", ", listed));
                    }

                    break;
                case "select":
                    Facade.Configure(workItem, args[1]);
                    // Single throws when no package, or more than one package, has the given
                    // logical name.
                    var package = ReadPackages(args[2]).Single(p => p.LogicalName == args[3]);
                    // Enum.Parse here is case-sensitive and also accepts a numeric string. An
                    // unknown name throws ArgumentException, which ends the process with exit code
                    // 1.
                    var compositePackage = new CompositePackage { PackageType = (CompositePackageType)Enum.Parse(typeof(CompositePackageType), args[4]) };
                    foreach (var entity in package.Entities)
                    {
                        var selector = Facade.GetExportSelector(workItem, package.LogicalName, entity.EntityType);
                        // Only ClientNumber is set on the productivity, and int.Parse throws on a
                        // non-numeric CLIENT. Each command is disposed once its text and
                        // parameters are printed.
                        using (var command = selector.GenerateSelectCommand(new Productivity { ClientNumber = int.Parse(args[5]) }, compositePackage, entity))
                        {
                            Console.WriteLine("-- {0} [{1}] by {2}", package.LogicalName, entity.EntityType, selector.GetType().Name);
                            Console.WriteLine(command.CommandText);
                            command.Parameters.ToList().ForEach(p => Console.WriteLine("-- {0} = {1}", p.ParameterName, p.Value));
                        }
                    }

                    break;
                default:
                    // Main's catch turns an unknown command into exit code 1, not the usage code
                    // 2.
                    throw new ArgumentException("Unknown command " + args[0]);
            }
        }

        private static List<PackageDescription> ReadPackages(string path)
        {
            return MetadataFactory.Deserialize<List<PackageDescription>>(File.ReadAllText(path));
        }

        /// <summary>
        /// Runs each section of the script, headed "-- file: NAME", on a new SQLite database file
        /// NAME in the folder.
        /// </summary>
        private static void CreateDatabases(string folder, string script)
        {
            Directory.CreateDirectory(folder);
            var sections = new List<Tuple<string, List<string>>>();
            foreach (var line in File.ReadAllLines(script))
            {
                // The match is ordinal, so it is case-sensitive. The file name is the rest of the
                // line after the eight characters "-- file:", trimmed: "-- file: a.db" gives a.db
                // in the folder. Lines before the first header belong to no section and are
                // dropped.
                if (line.StartsWith("-- file:", StringComparison.Ordinal))
                {
                    sections.Add(Tuple.Create(Path.Combine(folder, line.Substring(8).Trim()), new List<string>()));
                }
                else if (sections.Count > 0)
                {
                    sections.Last().Item2.Add(line);
                }
            }

            foreach (var section in sections)
            {
                // File.Delete does not throw when the file is missing, so every section starts
                // from a fresh database. A name that heads two sections is created twice, and only
                // the later section's content remains.
                File.Delete(section.Item1);
                // With pooling off, disposing the connection closes the database file instead of
                // keeping the connection in a pool.
                using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = section.Item1, Pooling = false }.ToString()))
                using (var command = connection.CreateCommand())
                {
                    // Opening creates the file, so a section with only blank lines still leaves a
                    // database file behind.
                    connection.Open();
                    // The section's lines are joined back into one text, and ExecuteNonQuery runs
                    // every statement in it in order.
                    command.CommandText = string.Join("\n", section.Item2);
                    if (!string.IsNullOrWhiteSpace(command.CommandText))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                Console.WriteLine("created {0}", section.Item1);
            }
        }
    }
}
