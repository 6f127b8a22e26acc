-- Sample databases for the DbmHost: each "-- file:" section becomes one SQLite file. A schema of
-- SQL Server is a file beside the main one (target.torderel.db holds [torderel]).
-- file: source.db
-- file: source.torderel.db
CREATE TABLE k415 (objectId bigint, KK_Betriebsnummer nvarchar(8), Beitragssatz decimal(5,2), Bezeichnung nvarchar(40));
INSERT INTO k415 VALUES (1000000000001, '01234567', 14.6, 'AOK Bayern'), (1000000000002, '98765432', 15.5, NULL),
  (1000000000003, '11223344', 14.9, 'BKK Mitte');
CREATE TABLE k614 (objectId bigint, Lohnart int, Bezeichnung nvarchar(40), GueltigAb datetime);
INSERT INTO k614 VALUES (1000000000101, 100, 'Gehalt', '2026-01-01 00:00:00');
-- file: target.db
-- file: target.torderel.db
CREATE TABLE k415 (objectId bigint, KK_Betriebsnummer nvarchar(8), Beitragssatz decimal(5,2), Bezeichnung nvarchar(40));
CREATE TABLE k419 (objectId bigint, Versorgungswerk_Nr nvarchar(10), Bezeichnung nvarchar(40));
CREATE TABLE k614 (objectId bigint, Lohnart int, Bezeichnung nvarchar(40), GueltigAb datetime);
CREATE TABLE KANZLEI (objectId bigint, Name nvarchar(40), Ort nvarchar(40));
-- file: target.D_LUG_PGM.db
CREATE TABLE Shadow_k415 (objectId bigint, KK_Betriebsnummer nvarchar(8), Beitragssatz decimal(5,2), Bezeichnung nvarchar(40));
CREATE TABLE Shadow_k614 (objectId bigint, Lohnart int, Bezeichnung nvarchar(40), GueltigAb datetime);
