/*
 * Stand-in for the workplace's productivity step: resolves each productivity of the request, known
 * by its client GUID, from the settings file Productivities.xml in the application folder, e.g.
 *   <productivities>
 *     <productivity id="GUID" dataPath="SampleDataPath" consultantNumber="1001" clientNumber="1" />
 *   </productivities>
 * (a relative data path lies in the application folder). An unknown GUID stops the request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Torderel.Connect.Contracts.Message;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;

namespace Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient
{
    [BusinessSubject("Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient.ProductivityStep")]
    public sealed class ProductivityStep : TorderelConnectBusinessSubject
    {
        public const string SettingsFileName = "Productivities.xml";

        public override void Execute()
        {
            IEnumerable<BusinessObject> productivities = null;
            this.Repository.TryGetContent(typeof(Productivity), ref productivities);
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var settings = XDocument.Load(Path.Combine(folder, SettingsFileName)).Root.Elements("productivity").ToList();
            foreach (Productivity productivity in productivities ?? Enumerable.Empty<BusinessObject>())
            {
                var setting = settings.FirstOrDefault(element => string.Equals((string)element.Attribute("id"), productivity.Id, StringComparison.OrdinalIgnoreCase));
                if (setting == null)
                {
                    var description = "The workplace knows no productivity of the client " + productivity.Id + ".";
                    this.TorderelConnectOperationResult.ProcessMessages.Add(new ProcessMessage { Severity = Severity.Error, Description = description });
                    this.Repository.GetSingularContent<Request>().SetStopped(description);
                    return;
                }

                productivity.DataPath = Path.Combine(folder, (string)setting.Attribute("dataPath"));
                productivity.ConsultantNumber = (int)setting.Attribute("consultantNumber");
                productivity.ClientNumber = (int)setting.Attribute("clientNumber");
            }
        }

        public override void Rollback()
        {
        }
    }
}
