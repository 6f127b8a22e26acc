/*
 * Supplies the names of the properties to write. The list is loaded lazily from the repository's
 * Parameter content on first read of PropertiesToWrite. SetPropertiesToWrite replaces it with the
 * writable public properties of a given object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Extensions;
using Torderel.Connect.Contracts.Parameters;
using Torderel.Framework.ServiceBus;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    [CLSCompliant(false)]
    public sealed class PropertiesToWriteContainer
    {
        private Collection<string> propertiesToWrite;

        public PropertiesToWriteContainer(IRepository repository)
        {
            Repository = repository;
        }

        private IRepository Repository { get; }

        internal IEnumerable<string> PropertiesToWrite
        {
            get
            {
                // Loaded once; later reads return the cached collection even if the repository
                // changes.
                if (propertiesToWrite == null)
                {
                    propertiesToWrite = new Collection<string>();
                    GetPropertiesToWriteFromRepository(propertiesToWrite);
                }

                return propertiesToWrite;
            }
        }

        private void GetPropertiesToWriteFromRepository(Collection<string> list)
        {
            var propertiesToWriteParameter = Repository.GetSingularContent<Parameter>().GetPropertiesToWrite();
            // When the parameter is absent, the list stays empty.
            if (propertiesToWriteParameter != null)
            {
                list.AddRange(propertiesToWriteParameter.Properties.ToArray());
            }
        }

        internal void SetPropertiesToWrite(Torderel.Connect.Contracts.ServiceBusObject serviceBusObject)
        {
            if (serviceBusObject == null)
            {
                // A null object leaves the current list unchanged.
                return;
            }

            propertiesToWrite = new Collection<string>();

            // Id and Parent are always left out; LugFieldInfoProvider decides whether each
            // remaining property is writable.
            var properties = serviceBusObject.GetType()
                                .GetProperties()
                                .Where(property => property.Name != "Id"
                                    && property.Name != "Parent"
                                    && LugEnvironment.LugFieldInfoProvider.IsWriteable(property));

            foreach (var property in properties)
            {
                propertiesToWrite.Add(property.Name);
            }
        }
    }
}
