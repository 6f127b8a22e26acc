/*
 * Stand-in for the data-migration framework's shuttle reader. A shuttle package here is a folder
 * holding shuttle.xml and the data files it names:
 *   <shuttle>
 *     <productivity consultant="4711" client="1" compId="Lug" programNumber="1">
 *       <stream package="Name" index="1" data="file.csv"> (metadata XML element, optional) </stream>
 *     </productivity>
 *   </shuttle>
 * The one child element of a stream, if any, is that stream's metadata XML.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.ServiceBus.Contracts;

namespace Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent
{
    public static class ShuttleFile
    {
        public static IList<ProductivityContent> Read(string folder)
        {
            var shuttle = XDocument.Load(Path.Combine(folder, "shuttle.xml")).Root;
            return shuttle.Elements("productivity").Select(p => new ProductivityContent(
                new Productivity
                {
                    ConsultantNumber = (int)p.Attribute("consultant"),
                    ClientNumber = (int)p.Attribute("client"),
                    CompId = (string)p.Attribute("compId"),
                    ProgramNumber = (string)p.Attribute("programNumber"),
                },
                p.Elements("stream").Select(s => new DataStreamContent(
                    (string)s.Attribute("package"),
                    (int)s.Attribute("index"),
                    s.Elements().FirstOrDefault()?.ToString(),
                    Path.Combine(folder, (string)s.Attribute("data") ?? string.Empty))).ToList())).ToList();
        }
    }
}
