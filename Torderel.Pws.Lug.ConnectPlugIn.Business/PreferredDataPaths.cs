/*
 * Keeps one preferred data path per client, keyed by the client ID upper-cased with the invariant
 * culture, so lookups ignore case. Every read and write of the map locks on the instance. The map
 * is saved to and loaded from an XML file whose root is "preferredDataPaths" and whose entries are
 * PreferredDataPathsSerializationItem elements. RemoveUnpreferredDataPaths uses the map to cut a
 * single-client request that offers several data paths down to the one stored for that client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal class PreferredDataPaths
    {
        /// <summary>
        /// Not readonly because ReadFromXmlFile swaps in a whole new dictionary; keys are always
        /// stored upper-cased, so "abc" and "ABC" share one entry.
        /// </summary>
        private IDictionary<string, string> preferredDataPathsPerClient = new Dictionary<string, string>();

        public void Add(string clientGuid, string dataPath)
        {
            lock (this)
            {
                // The indexer overwrites an existing entry for the same client instead of throwing
                // on a duplicate.
                preferredDataPathsPerClient[clientGuid.ToUpper(CultureInfo.InvariantCulture)] = dataPath;
            }
        }

        public string Get(string clientGuid)
        {
            lock (this)
            {
                string dataPath;
                if (preferredDataPathsPerClient.TryGetValue(clientGuid.ToUpper(CultureInfo.InvariantCulture), out dataPath))
                {
                    return dataPath;
                }
            }

            // Null means no preference is stored for the client.
            return null;
        }

        public DataPathList RemoveUnpreferredDataPaths(DataPathList dataPathList)
        {
            // Only single-client requests with at least two paths are narrowed; any other list is
            // returned as it is.
            if (!dataPathList.IsSingleClientRequest || dataPathList.DataPaths.Length <= 1)
            {
                return dataPathList;
            }

            // Gathers the distinct clients across all offered paths, which must come to exactly
            // one.
            var clients = dataPathList.DataPaths.SelectMany((dp) => dp.Clients).GroupBy((c) => c.Id, StringComparer.OrdinalIgnoreCase).Select((g) => g.First()).ToArray();

            if (clients.Length == 0)
            {
                return dataPathList;
            }
            else if (clients.Length != 1)
            {
                throw new TechnicalException(GeneralConstants.Messages.MalformedDataPathList);
            }

            var clientId = clients[0].Id.ToUpper(CultureInfo.InvariantCulture);

            string preferredDataPathStr;
            lock (this)
            {
                if (!preferredDataPathsPerClient.TryGetValue(clientId, out preferredDataPathStr))
                {
                    // With several paths and no stored preference the choice is open, so the
                    // request fails rather than picking one.
                    throw new TechnicalException(GeneralConstants.Messages.AmbiguousClient(clientId));
                }
            }

            // Paths are compared ordinally ignoring case, and the first match wins.
            var selectedDataPath = dataPathList.DataPaths.FirstOrDefault(dp => string.Compare(dp.Path, preferredDataPathStr, StringComparison.OrdinalIgnoreCase) == 0);

            if (selectedDataPath == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.AmbiguousClient(clientId));
            }

            // Builds a new list and leaves the input untouched; Parent, Id and ApiVersion are
            // copied.
            var resultDataPathList = new DataPathList
            {
                Parent = dataPathList.Parent,
                Id = dataPathList.Id,
                DataPaths = new[] { selectedDataPath },
                IsSingleClientRequest = true,
                ApiVersion = dataPathList.ApiVersion
            };

            return resultDataPathList;
        }

        public void ReadFromXmlFile(string fileName)
        {
            lock (this)
            {
                // The map is cleared before the existence check, so a missing file leaves it
                // empty. If deserializing fails, it also stays empty.
                preferredDataPathsPerClient.Clear();

                if (!File.Exists(fileName))
                {
                    return;
                }

                var xmlRootAttribute = new XmlRootAttribute { ElementName = "preferredDataPaths" };
                var xmlSerializer = new XmlSerializer(typeof(PreferredDataPathsSerializationItem[]), xmlRootAttribute);

                using (var inputStream = File.OpenRead(fileName))
                {
                    // ToDictionary throws if two entries share a client ID once upper-cased, for
                    // example "ab" and "AB".
                    preferredDataPathsPerClient = ((PreferredDataPathsSerializationItem[])xmlSerializer.Deserialize(inputStream)).
                        ToDictionary((si) => si.ClientId.ToUpper(CultureInfo.InvariantCulture), (si) => si.DataPath);
                }
            }
        }

        public void WriteToXmlFile(string fileName)
        {
            lock (this)
            {
                // File.Create overwrites any existing file, and the keys are written in their
                // stored upper-case form.
                using (var outputStream = File.Create(fileName))
                {
                    var xmlRootAttribute = new XmlRootAttribute { ElementName = "preferredDataPaths" };
                    var xmlSerializer = new XmlSerializer(typeof(PreferredDataPathsSerializationItem[]), xmlRootAttribute);
                    xmlSerializer.Serialize(outputStream, preferredDataPathsPerClient.Select((kv) => new PreferredDataPathsSerializationItem { ClientId = kv.Key, DataPath = kv.Value }).ToArray());
                }
            }
        }

        public bool IsEmpty()
        {
            lock (this)
            {
                return preferredDataPathsPerClient.Count == 0;
            }
        }

        public bool AreEqual(PreferredDataPaths preferredDataPaths)
        {
            if (preferredDataPaths == null)
            {
                // A null instance is never equal.
                return false;
            }

            // The other map is copied under its own lock, so that it is not read while it changes.
            IDictionary<string, string> otherDataPathsPerClient;
            lock (preferredDataPaths)
            {
                otherDataPathsPerClient = new Dictionary<string, string>(preferredDataPaths.preferredDataPathsPerClient);
            }

            lock (this)
            {
                // check for every element, if the dictionaries are identical.
                // Since the dictionaries are mapping client IDs (from infrastructure) to ANSI Paths (from resources) with the same
                // number of entries, it is enough to check if every element in this one is also in the other one.
                return preferredDataPathsPerClient.Count == otherDataPathsPerClient.Count &&
                        !preferredDataPathsPerClient.Except(otherDataPathsPerClient).Any();
            }
        }
    }

    /// <summary>
    /// Each entry is serialized as a preferredDataPathForClient element carrying clientId and
    /// dataPath attributes.
    /// </summary>
    [XmlType("preferredDataPathForClient")]
    public sealed class PreferredDataPathsSerializationItem
    {
        [XmlAttribute("clientId")]
        public string ClientId { get; set; }

        [XmlAttribute("dataPath")]
        public string DataPath { get; set; }
    }
}
