/*
 * Stand-in for the service bus's productivity: one consultant's client data set of a program
 * component (client number 0 holds the chancery's own data). In a request's repository its Id is
 * the workplace's client GUID, and DataPath the folder of the client's payroll data.
 */
using Torderel.Framework.ServiceBus;

namespace Torderel.Framework.ServiceBus.Contracts
{
    public class Productivity : BusinessObject
    {
        public int ConsultantNumber { get; set; }

        public int ClientNumber { get; set; }

        public string CompId { get; set; }

        public string ProgramNumber { get; set; }

        public string DataPath { get; set; }

        public override string ToString()
        {
            return CompId + "/" + ProgramNumber + " " + ConsultantNumber + "/" + ClientNumber;
        }
    }
}
