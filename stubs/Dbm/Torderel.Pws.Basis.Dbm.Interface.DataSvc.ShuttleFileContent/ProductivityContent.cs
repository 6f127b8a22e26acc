/*
 * Stand-in for the data-migration framework's shuttle content: one productivity and its data
 * streams.
 */
using System.Collections.Generic;
using Torderel.Framework.ServiceBus.Contracts;

namespace Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent
{
    public class ProductivityContent
    {
        public ProductivityContent(Productivity productivity, IList<DataStreamContent> dataStreamContents)
        {
            Productivity = productivity;
            DataStreamContents = dataStreamContents;
        }

        public Productivity Productivity { get; }

        public IList<DataStreamContent> DataStreamContents { get; }
    }
}
