/*
 * Builds the SQL command that exports conflict bank and address rows for a single client. The
 * ClientOnlySelector base calls GenerateSelectCommandForClient, which first resolves the entity's
 * table name. Anything but a client-data package gets a query that never matches. A client-data
 * package gets a union of three selects over statutory insurers, private insurers and pension
 * funds. That command filters by the client's object-id range and stamps the client number into
 * every objectId, so all four SQL parameters must be set before it runs.
 */
namespace Torderel.Pws.Lug.Bazi.Dmt.Selectors
{
    using System.Data.SqlClient;
    using Torderel.Framework.ServiceBus.Contracts;
    using Torderel.Pws.Lug.Bazi.Data;

    /// <summary>
    /// Produces rows only for client-data packages; every other package type receives a query that
    /// returns nothing.
    /// </summary>
    internal class ZiKonfliktSelector : ClientOnlySelector
    {
        /// <summary>
        /// Uberschriebene Implementierung des
        /// objektIdBasierten-Expression-Builder.
        /// </summary>
        /// <param name="productivity">
        /// Kontextobjekt bei dem wir auf die Mandantendaten durchsuchen.
        /// </param>
        /// <param name="compositePackage">
        /// Kompositpacket der die Zurodnung von Netzwerkpaketen zu
        /// den Entitaetsdaten bzw. Entitaetsschemadaten besitzt.
        /// </param>
        /// <param name="entity">
        /// Entitaet ueber die wir iterieren.
        /// </param>
        /// <returns>
        /// Fertigen Command zum Durchsuchen der Mandantendatenbank.
        /// </returns>
        protected override SqlCommand GenerateSelectCommandForClient(Productivity productivity, CompositePackage compositePackage, DatabaseEntityDescription entity)
        {
            // Resolved before the package check because both branches use it: the empty query and
            // the TOP 0 header that fixes the result's column layout.
            string fullyQualifiedEntityName = DatabaseUtilities.GenerateDatabaseEntityName(entity);

            //
            // ZI_Konflikt is always client data and therefore has not to handle
            // shared data packages.
            //
            if (compositePackage.PackageType != CompositePackageType.ClientData)
            {
                // Shared packages still get a valid command over the same table, just one whose
                // WHERE clause selects nothing.
                return GenerateSelectCommandWithNonSelectingWhereClause(fullyQualifiedEntityName);
            }

            // The TOP 0 select with WHERE 1 = 0 yields no rows but takes its column names and
            // order from the ZI_Konflikt table, so each branch must list its values in exactly
            // that order. UNION, unlike UNION ALL, also removes duplicate rows. Each branch
            // comma-joins k714, so every source row repeats for each k714 row in the id range,
            // taking its KonfliktZIMenge as ownerId. The left joins keep rows that have no bank or
            // address. isnull(Standardadr, 1) = 1 keeps either the standard address or no address.
            // IVName is cut to 30 characters, Strasse to 41, and Adrart 1 yields "Postfach " plus
            // the box number.
            string stmt = @"declare @multiplier bigint = 1000000000000
declare @multiplierLen int = len(cast(@multiplier as varchar(max))) - 1

SELECT TOP 0
              -- Struktur wird von der ZI_Konflikt Tabelle vorgegeben, die Inhalte kommen für das sperrfreie Streamen aus den zugrunde liegenden Datenbankinhalten
       [objectId],[ownerId],[Bankname],[Bemerkung],[BetrNr],[BetrStNr],[BGNr],[BLZ],[GStNr],[IVName],[Konfl_Zust],[Kontonummer],[Ort],[PLZ],[Postfach],[Strasse],[VersWNr],[IBAN],[BIC]
FROM	" + fullyQualifiedEntityName + @"
WHERE  1 = 0
UNION
----------------------------------
--- gesetzl. KK
SELECT cast(right(cast(k415.objectId as varchar(max)), @multiplierLen) as bigint) + (@multiplier * @clientId)  -- objectId
              ,mdt.KonfliktZIMenge -- ownerId
              ,ZIBK.Bankname -- Bankname
              ,null -- Bemerkung
              ,k415.KK_Betriebsnummer_Verb_Ges_KK -- BetrNr
              ,null -- BetrStNr
              ,null -- BGNr
              ,k415.BLZ_VerbBank_Bankverb_Verb_KK_Bank_Betri -- BLZ
              ,null -- GStNr
              ,SUBSTRING(ISNULL(ENUM.shortDescription, '') + ' ' + ISNULL(ZIKK.KK_Name, ''), 1, 30) -- IVName
              ,1 -- Konfl_Zust
              ,k415.Konto_Bankverb_Verb_KK_Bank_Betrieb -- Kontonummer
              ,ZIADR.Ort -- Ort
              ,ZIADR.PLZInl -- PLZ
              ,null -- Postfach
              ,SUBSTRING((CASE WHEN (ISNULL(ZIADR.Adrart, 0) <> 1) THEN -- wenn Adressart = Postfachadresse
                     ZIADR.StrHnr 
              ELSE
                     'Postfach ' + ISNULL(ZIADR.Postfach, '')
              END), 1, 41) -- Strasse
              ,null -- VersVWNr
              ,k415.IBAN_Bankverb_Verb_KK_Bank_Betrieb -- IBAN
              ,ZIBK.BIC -- BIC
from 
torderel.k415 as k415 left outer join torderel.ZIBK as ZIBK on ZIBK.BLZ = k415.BLZ_VerbBank_Bankverb_Verb_KK_Bank_Betri
left outer join torderel.ZIKK as ZIKK on k415.KK_Betriebsnummer_Verb_Ges_KK = ZIKK.KK_Betriebsnummer
left outer join torderel.ZIADR as ZIADR on ZIKK.Adressen = ZIADR.ownerId,
torderel.ENUMERAT as ENUM,
torderel.k714 mdt
where
mdt.objectId between @lowerObjectId and @upperObjectId
and isnull(ZIADR.Standardadr, 1) = 1
and ENUM.ownerId = 8064
and ENUM.enumValue = ZIKK.KK_Art
UNION
-------------------------
--- priv. KK
SELECT cast(right(cast(k422.objectId as varchar(max)), @multiplierLen) as bigint) + (@multiplier * @clientId)  -- objectId
              ,mdt.KonfliktZIMenge -- ownerId
              ,ZIBK.Bankname -- Bankname
              ,null -- Bemerkung
              ,k422.KK_Betriebsnummer_Verb_PKV -- BetrNr
              ,null -- BetrStNr
              ,null -- BGNr
              ,k422.BLZ_VerbBank_Bankverb_Verb_PKV_Bank_Betr -- BLZ
              ,null -- GStNr
              ,SUBSTRING(ISNULL(ENUM.shortDescription, '') + ' ' + ISNULL(ZIKK.KK_Name, ''), 1, 30) -- IVName
              ,1 -- Konfl_Zust
              ,k422.Konto_Bankverb_Verb_PKV_Bank_Betrieb -- Kontonummer
              ,ZIADR.Ort -- Ort
              ,ZIADR.PLZInl -- PLZ
              ,null -- Postfach
              ,SUBSTRING((CASE WHEN (ISNULL(ZIADR.Adrart, 0) <> 1) THEN -- wenn Adressart = Postfachadresse
                     ZIADR.StrHnr 
              ELSE
                     'Postfach ' + ISNULL(ZIADR.Postfach, '')
              END), 1, 41) -- Strasse
              ,null -- VersWNr
              ,k422.IBAN_Bankverb_Verb_PKV_Bank_Betrieb -- IBAN
              ,ZIBK.BIC -- BIC
from 
torderel.k422 as k422 left outer join torderel.ZIBK as ZIBK on ZIBK.BLZ = k422.BLZ_VerbBank_Bankverb_Verb_PKV_Bank_Betr
left outer join torderel.ZIKK as ZIKK on k422.KK_Betriebsnummer_Verb_PKV = ZIKK.KK_Betriebsnummer
left outer join torderel.ZIADR as ZIADR on ZIKK.Adressen = ZIADR.ownerId,
torderel.ENUMERAT as ENUM,
torderel.k714 mdt
where
mdt.objectId between @lowerObjectId and @upperObjectId
and isnull(ZIADR.Standardadr, 1) = 1
and ENUM.ownerId = 8064
and ENUM.enumValue = ZIKK.KK_Art
UNION
----------------------------------
--- Versorgungswerke
SELECT cast(right(cast(k419.objectId as varchar(max)), @multiplierLen) as bigint) + (@multiplier * @clientId)  -- objectId
              ,mdt.KonfliktZIMenge -- ownerId
              ,ZIBK.Bankname -- Bankname
              ,null -- Bemerkung
              ,null -- BetrNr
              ,null -- BetrStNr,
              ,null -- BGNr,
              ,k419.BLZ_VerbBank_Bankverb_Verb_VW_Bank_Betri -- BLZ
              ,null -- GStNr
              ,SUBSTRING(ZIVW.VWerk_Name, 1, 30) -- IVName
              ,1 -- Konfl_Zust
              ,k419.Konto_Bankverb_Verb_VW_Bank_Betrieb -- Kontonummer
              ,ZIADR.Ort -- Ort
              ,ZIADR.PLZInl -- PLZ
              ,null -- Postfach
              ,SUBSTRING((CASE WHEN (ISNULL(ZIADR.Adrart, 0) <> 1) THEN -- wenn Adressart = Postfachadresse
                           ZIADR.StrHnr 
                     ELSE
                           'Postfach ' + ISNULL(ZIADR.Postfach, '') 
                     END), 1, 41) -- Strasse
              ,k419.Versorgungswerk_Nr_Verb_VWerk -- VersWNr
              ,k419.IBAN_Bankverb_Verb_VW_Bank_Betrieb -- IBAN
              ,ZIBK.BIC -- BIC
from 
torderel.k419 as k419 
left outer join torderel.ZIBK as ZIBK on ZIBK.BLZ = k419.BLZ_VerbBank_Bankverb_Verb_VW_Bank_Betri
left outer join torderel.ZIVW as ZIVW on k419.Versorgungswerk_Nr_Verb_VWerk = ZIVW.Versorgungswerk_Nr
left outer join torderel.ZIADR as ZIADR on ZIVW.Adressen = ZIADR.ownerId,
torderel.k714 mdt
where
mdt.objectId between @lowerObjectId and @upperObjectId
and isnull(ZIADR.Standardadr, 1) = 1
";
            // The command is created without a connection, so the caller must attach one before
            // executing it.
            var command = new SqlCommand(stmt);
            // The boundaries depend only on the client number and limit which k714 rows join every
            // branch.
            var objectIdBoundary = DatabaseUtilities.RetrieveObjectIdBoundaries(productivity.ClientNumber);
            // The SQL reads @lowerObjectId and @upperObjectId but they are not added in this
            // method, so this call must supply both. Without them the command fails at execution.
            DecorateCommandWithIdBoundaryParameters(command, objectIdBoundary);
            // @clientId drives the objectId rewrite. @multiplier is 10^12, and its 13 digits minus
            // one give @multiplierLen 12. Each source objectId keeps its last 12 digits and gains
            // @multiplier times the client number. For client 7 and source id 5000000000123, the
            // kept digits 000000000123 become 123, and adding 7000000000000 gives 7000000000123.
            command.Parameters.AddWithValue("@clientId", productivity.ClientNumber);

            // The command is returned unexecuted, and the caller runs and disposes it.
            return command;
        }
    }
}
