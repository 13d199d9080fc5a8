-- Demo rows for a new service database (applied once at start, see src/Global.asax.cs).
-- Logins (password for all: aldaRia-Demo1):
--   demo@aldaria.example               all rights (Spulenstammdaten und Mietstatus, Projektadministration, Projektverwaltung, Freimeldung)
--   spulen@aldaria.example             Spulenstammdaten und Mietstatus
--   projektadmin@aldaria.example       Projektadministration + Spulenstammdaten und Mietstatus
--   projektverwaltung@aldaria.example  Projektverwaltung + Spulenstammdaten und Mietstatus
--   freimeldung@aldaria.example        Freimeldung
-- All rights are for customer 100001; demo@ also has them for customer 100002.
-- Password = Base64(SHA-256(UTF-8(salt + password))), PasswordSalt = Base64(UTF-16 salt), as Helper/PasswordHelper.cs.
-- The mobile.aldaRia_* tables stand for the per-user views of the main database and repeat its rows per user; those
-- that the jobs change are views (views.sql) over the dbo rows, whose DateModified gives the views' UpdatedAt.
INSERT INTO [auth].[User] ([SID], [Username], [EMail], [Password], [PasswordSalt], [Status]) VALUES
  ('00000000-0000-4000-8000-000000000001', 'demo@aldaria.example', 'demo@aldaria.example', 'uFLtduU+JqR6No+KB/QQm6mEQ0mCd881t/8QrEvo5AQ=', 'cwBhAGwAdAAtAGQAZQBtAG8A', 'Aktiv'),
  ('00000000-0000-4000-8000-000000000002', 'spulen@aldaria.example', 'spulen@aldaria.example', 'DMdZS8Et9AeXckrujCBnsuQ8KIooU57lB8+Gq/ZlI5I=', 'cwBhAGwAdAAtAHMAcAB1AGwAZQBuAA==', 'Aktiv'),
  ('00000000-0000-4000-8000-000000000003', 'projektadmin@aldaria.example', 'projektadmin@aldaria.example', 'jrtbK1e8Tq7Z+B/6Vcb5B3qORQoIbywCzx1SNqkTIWU=', 'cwBhAGwAdAAtAHAAcgBvAGoAZQBrAHQAYQBkAG0AaQBuAA==', 'Aktiv'),
  ('00000000-0000-4000-8000-000000000004', 'projektverwaltung@aldaria.example', 'projektverwaltung@aldaria.example', 'PKGaRzP1JSAp8r3Nbl6aSivRrQ2RUlbDnYU5TGL5gxQ=', 'cwBhAGwAdAAtAHAAcgBvAGoAZQBrAHQAdgBlAHIAdwBhAGwAdAB1AG4AZwA=', 'Aktiv'),
  ('00000000-0000-4000-8000-000000000005', 'freimeldung@aldaria.example', 'freimeldung@aldaria.example', '2/jWXUFAIZcgJQ6+2pddHYpbxQGErhZHUfBXaLJ40rY=', 'cwBhAGwAdAAtAGYAcgBlAGkAbQBlAGwAZAB1AG4AZwA=', 'Aktiv');
INSERT INTO [dbo].[Anwendungsrecht] ([ID], [Bezeichnung], [Index]) VALUES
  ('edffceb8-5cf7-ea11-b298-82ea2b11832b', 'Spulenstammdaten und Mietstatus', 1),
  ('48ab05a5-f112-eb11-b29a-82ea2b11832b', 'Projektadministration', 2),
  ('49ab05a5-f112-eb11-b29a-82ea2b11832b', 'Projektverwaltung', 3),
  ('6436d18d-62d3-4feb-a5e9-a684c930c2ad', 'Freimeldung', 4);
INSERT INTO [dbo].[UserCredits] ([ID], [User_SID], [Anwendungsrecht_ID], [Kundennummer]) VALUES
  ('00000000-0000-4000-8000-000000000101', '00000000-0000-4000-8000-000000000001', 'edffceb8-5cf7-ea11-b298-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000102', '00000000-0000-4000-8000-000000000001', '48ab05a5-f112-eb11-b29a-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000103', '00000000-0000-4000-8000-000000000001', '49ab05a5-f112-eb11-b29a-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000104', '00000000-0000-4000-8000-000000000001', '6436d18d-62d3-4feb-a5e9-a684c930c2ad', '100001'),
  ('00000000-0000-4000-8000-000000000105', '00000000-0000-4000-8000-000000000001', 'edffceb8-5cf7-ea11-b298-82ea2b11832b', '100002'),
  ('00000000-0000-4000-8000-000000000106', '00000000-0000-4000-8000-000000000001', '48ab05a5-f112-eb11-b29a-82ea2b11832b', '100002'),
  ('00000000-0000-4000-8000-000000000107', '00000000-0000-4000-8000-000000000001', '49ab05a5-f112-eb11-b29a-82ea2b11832b', '100002'),
  ('00000000-0000-4000-8000-000000000108', '00000000-0000-4000-8000-000000000001', '6436d18d-62d3-4feb-a5e9-a684c930c2ad', '100002'),
  ('00000000-0000-4000-8000-000000000109', '00000000-0000-4000-8000-000000000002', 'edffceb8-5cf7-ea11-b298-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000110', '00000000-0000-4000-8000-000000000003', 'edffceb8-5cf7-ea11-b298-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000111', '00000000-0000-4000-8000-000000000003', '48ab05a5-f112-eb11-b29a-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000112', '00000000-0000-4000-8000-000000000004', 'edffceb8-5cf7-ea11-b298-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000113', '00000000-0000-4000-8000-000000000004', '49ab05a5-f112-eb11-b29a-82ea2b11832b', '100001'),
  ('00000000-0000-4000-8000-000000000114', '00000000-0000-4000-8000-000000000005', '6436d18d-62d3-4feb-a5e9-a684c930c2ad', '100001');
INSERT INTO [dbo].[Land] ([ID], [Bezeichnung]) VALUES
  ('DE', 'Deutschland'),
  ('AT', 'Österreich');
INSERT INTO [dbo].[Postleitzahl] ([ID], [Land_ID], [PLZ], [Ort]) VALUES
  ('00000000-0000-4000-8000-000000000200', 'DE', '10115', 'Berlin'),
  ('00000000-0000-4000-8000-000000000201', 'DE', '20095', 'Hamburg'),
  ('00000000-0000-4000-8000-000000000202', 'DE', '50667', 'Köln'),
  ('00000000-0000-4000-8000-000000000203', 'DE', '80331', 'München'),
  ('00000000-0000-4000-8000-000000000204', 'AT', '1010', 'Wien');
INSERT INTO [dbo].[Adresse] ([ID], [Strasse], [Hausnummer], [Ort], [PLZ], [Land_ID], [Breitengrad], [Laengengrad]) VALUES
  ('00000000-0000-4000-8000-000000000301', 'Industriestraße', '12', 'Köln', '50667', 'DE', 50.9413, 6.9583),
  ('00000000-0000-4000-8000-000000000302', 'Hafenweg', '3', 'Hamburg', '20095', 'DE', 53.5461, 9.9937);
INSERT INTO [dbo].[Kunde] ([Kundennummer], [Firma], [InterneKonzernVerbringung], [Adresse_ID]) VALUES
  ('100001', 'Muster Kabelbau GmbH', 0, '00000000-0000-4000-8000-000000000301'),
  ('100002', 'Beispiel Netze AG', 0, '00000000-0000-4000-8000-000000000302');
INSERT INTO [dbo].[Artikel] ([QUALANORType], [Typ], [FlanschDurchmesser], [Bezeichnung], [NumerischeVerfolgung]) VALUES
  ('QK1000', 'Holztrommel', 1000, 'Holztrommel 1000 mm', 1),
  ('QK1400', 'Stahltrommel', 1400, 'Stahltrommel 1400 mm', 1);
INSERT INTO [dbo].[Seriennummer] ([SpulenNrVon], [SpulenNrBis], [QUALANORType]) VALUES
  ('100000000', '100004999', 'QK1000'),
  ('100005000', '100009999', 'QK1400');
INSERT INTO [dbo].[Spule] ([Spulennummer], [QUALANORType], [Typ]) VALUES
  ('100000011', 'QK1000', 'QK1000'),
  ('100000012', 'QK1000', 'QK1000'),
  ('100005013', 'QK1400', 'QK1400'),
  ('100005014', 'QK1400', 'QK1400');
INSERT INTO [dbo].[SpulenlieferungPlusMaterialBezeichnungKunde] ([Spulennummer], [Bewegungsnummer], [KundennummerKunde], [LieferscheinnummerKunde], [MaterialBezeichnungKunde], [Lieferdatum], [LiegezeitInMonaten], [Status], [BeginnKurzVorAblaufLeihzeit], [BeginnMietzeit], [Mietzins], [Menge], [Einheit], [Restlaenge], [WickelgutBezeichnung1], [DateCreated], [DateModified]) VALUES
  ('100000011', '1', '100001', 'LS-100000011', 'NYY-J 4x150', '2024-01-15 00:00:00.0000000', 12, 'Leihzeit', '2024-12-15 00:00:00.0000000', '2025-01-15 00:00:00.0000000', 0, 500, 'm', 320, 'NYY-J 4x150', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00'),
  ('100000012', '1', '100001', 'LS-100000012', 'NA2XY 4x240', '2024-01-15 00:00:00.0000000', 12, 'Leihzeit', '2024-12-15 00:00:00.0000000', '2025-01-15 00:00:00.0000000', 0, 800, 'm', 800, 'NA2XY 4x240', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00'),
  ('100005013', '1', '100001', 'LS-100005013', 'NA2XS2Y 1x240', '2024-01-15 00:00:00.0000000', 12, 'Leihzeit', '2024-12-15 00:00:00.0000000', '2025-01-15 00:00:00.0000000', 0, 1000, 'm', 650, 'NA2XS2Y 1x240', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00'),
  ('100005014', '1', '100002', 'LS-100005014', 'N2XS2Y 3x1x150', '2024-01-15 00:00:00.0000000', 12, 'Leihzeit', '2024-12-15 00:00:00.0000000', '2025-01-15 00:00:00.0000000', 0, 750, 'm', 750, 'N2XS2Y 3x1x150', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00');
INSERT INTO [dbo].[Projekt] ([ID], [Projektnummer], [Bezeichnung], [Kundennummer], [ProjektleiterVorname], [ProjektleiterNachname], [Erstelldatum], [ErstelltVon], [Status], [DateCreated], [DateModified]) VALUES
  ('00000000-0000-4000-8000-000000000401', 'P-2024-001', 'Umspannwerk Nord', '100001', 'Erika', 'Muster', '2024-01-10 00:00:00.0000000', 'Demo', 'Aktiv', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00'),
  ('00000000-0000-4000-8000-000000000402', 'P-2024-002', 'Netzausbau Süd', '100002', 'Erika', 'Muster', '2024-01-10 00:00:00.0000000', 'Demo', 'Aktiv', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00');
INSERT INTO [dbo].[ProjektSpule] ([ID], [Projekt_ID], [Spulennummer], [Bewegungsnummer], [DateCreated], [DateModified]) VALUES
  ('00000000-0000-4000-8000-000000000501', '00000000-0000-4000-8000-000000000401', '100000011', '1', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00'),
  ('00000000-0000-4000-8000-000000000502', '00000000-0000-4000-8000-000000000402', '100005014', '1', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00');
INSERT INTO [mobile].[aldaRia_LandKonfiguration] ([Id], [Item_ID], [Bezeichnung], [Deleted]) VALUES
  ('land-DE', 'DE', 'Deutschland', 0),
  ('land-AT', 'AT', 'Österreich', 0);
INSERT INTO [mobile].[aldaRia_Postleitzahl] ([Id], [Item_ID], [Land_ID], [PLZ], [Ort], [Deleted]) VALUES
  ('plz-0', '00000000-0000-4000-8000-000000000200', 'DE', '10115', 'Berlin', 0),
  ('plz-1', '00000000-0000-4000-8000-000000000201', 'DE', '20095', 'Hamburg', 0),
  ('plz-2', '00000000-0000-4000-8000-000000000202', 'DE', '50667', 'Köln', 0),
  ('plz-3', '00000000-0000-4000-8000-000000000203', 'DE', '80331', 'München', 0),
  ('plz-4', '00000000-0000-4000-8000-000000000204', 'AT', '1010', 'Wien', 0);
INSERT INTO [mobile].[aldaRia_Artikel] ([Id], [QUALANORType], [Typ], [Durchmesser], [Deleted]) VALUES
  ('artikel-QK1000', 'QK1000', 'Holztrommel', 1000, 0),
  ('artikel-QK1400', 'QK1400', 'Stahltrommel', 1400, 0);
INSERT INTO [mobile].[aldaRia_ArtikelKonfiguration] ([Id], [QUALANORType], [Bezeichnung], [Deleted]) VALUES
  ('artikelkonf-QK1000', 'QK1000', 'Holztrommel 1000 mm', 0),
  ('artikelkonf-QK1400', 'QK1400', 'Stahltrommel 1400 mm', 0);
INSERT INTO [mobile].[aldaRia_Seriennummer] ([Id], [QUALANORType], [SpulenNrVon], [SpulenNrBis], [Pruefziffer], [Deleted]) VALUES
  ('sn-QK1000', 'QK1000', '100000000', '100004999', NULL, 0),
  ('sn-QK1400', 'QK1400', '100005000', '100009999', NULL, 0);
INSERT INTO [dbo].[Abholadresse] ([ID], [Erstelldatum], [Status], [Bezeichnung], [AdresseName], [Adresse_ID], [AbholzeitMontagBisDonnerstagVon], [AbholzeitMontagBisDonnerstagBis], [AbholzeitFreitagVon], [AbholzeitFreitagBis], [AnsprechpartnerName], [AnsprechpartnerEmail], [AnsprechpartnerTelefon], [DateCreated], [DateModified]) VALUES
  ('00000000-0000-4000-8000-000000000601', '2024-01-01 00:00:00.0000000', 'Aktiv', 'Lager Köln', 'Muster Kabelbau GmbH', '00000000-0000-4000-8000-000000000301', '2024-01-01 07:00:00.0000000', '2024-01-01 16:00:00.0000000', '2024-01-01 07:00:00.0000000', '2024-01-01 13:00:00.0000000', 'Max Lager', 'lager@muster-kabelbau.example', '+49 221 000000', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00'),
  ('00000000-0000-4000-8000-000000000602', '2024-01-01 00:00:00.0000000', 'Aktiv', 'Lager Hamburg', 'Beispiel Netze AG', '00000000-0000-4000-8000-000000000302', '2024-01-01 07:00:00.0000000', '2024-01-01 15:00:00.0000000', '2024-01-01 07:00:00.0000000', '2024-01-01 12:00:00.0000000', 'Anna Hafen', 'lager@beispiel-netze.example', '+49 40 000000', '2024-01-15 00:00:00.0000000+00:00', '2024-01-15 00:00:00.0000000+00:00');
INSERT INTO [dbo].[AbholadresseKunde] ([Abholadresse_ID], [Kundennummer]) VALUES
  ('00000000-0000-4000-8000-000000000601', '100001'),
  ('00000000-0000-4000-8000-000000000602', '100002');
INSERT INTO [dbo].[Ladehilfe] ([ID], [Bezeichnung]) VALUES
  ('00000000-0000-4000-8000-000000000701', 'Gabelstapler');
INSERT INTO [dbo].[AbholadresseLadehilfe] ([Abholadresse_ID], [Ladehilfe_ID]) VALUES
  ('00000000-0000-4000-8000-000000000601', '00000000-0000-4000-8000-000000000701');
INSERT INTO [mobile].[aldaRia_UserDetails] ([User_SID], [Id], [EMail], [FriendlyName], [Firma], [Telefon], [Deleted]) VALUES
  ('00000000-0000-4000-8000-000000000001', 'ud-1', 'demo@aldaria.example', 'Demo Alle Rechte', 'Muster Kabelbau GmbH', '+49 221 000000', 0),
  ('00000000-0000-4000-8000-000000000002', 'ud-2', 'spulen@aldaria.example', 'Demo Spulen', 'Muster Kabelbau GmbH', '+49 221 000000', 0),
  ('00000000-0000-4000-8000-000000000003', 'ud-3', 'projektadmin@aldaria.example', 'Demo Projektadministration', 'Muster Kabelbau GmbH', '+49 221 000000', 0),
  ('00000000-0000-4000-8000-000000000004', 'ud-4', 'projektverwaltung@aldaria.example', 'Demo Projektverwaltung', 'Muster Kabelbau GmbH', '+49 221 000000', 0),
  ('00000000-0000-4000-8000-000000000005', 'ud-5', 'freimeldung@aldaria.example', 'Demo Freimeldung', 'Muster Kabelbau GmbH', '+49 221 000000', 0);
INSERT INTO [mobile].[aldaRia_KundeKonfiguration] ([Id], [Kundennummer], [Firma], [Bezeichnung], [User_SID], [Deleted]) VALUES
  ('kk-1-100001', '100001', 'Muster Kabelbau GmbH', 'Kunde 100001', '00000000-0000-4000-8000-000000000001', 0),
  ('kk-1-100002', '100002', 'Beispiel Netze AG', 'Kunde 100002', '00000000-0000-4000-8000-000000000001', 0),
  ('kk-2-100001', '100001', 'Muster Kabelbau GmbH', 'Kunde 100001', '00000000-0000-4000-8000-000000000002', 0),
  ('kk-3-100001', '100001', 'Muster Kabelbau GmbH', 'Kunde 100001', '00000000-0000-4000-8000-000000000003', 0),
  ('kk-4-100001', '100001', 'Muster Kabelbau GmbH', 'Kunde 100001', '00000000-0000-4000-8000-000000000004', 0),
  ('kk-5-100001', '100001', 'Muster Kabelbau GmbH', 'Kunde 100001', '00000000-0000-4000-8000-000000000005', 0);
INSERT INTO [mobile].[aldaRia_Projekt] ([Id], [Item_ID], [Projektnummer], [Bezeichnung], [Firma], [ProjektleiterVorname], [ProjektleiterNachname], [User_SID], [Deleted]) VALUES
  ('pr-1-P-2024-001', '00000000-0000-4000-8000-000000000401', 'P-2024-001', 'Umspannwerk Nord', 'Muster Kabelbau GmbH', 'Erika', 'Muster', '00000000-0000-4000-8000-000000000001', 0),
  ('pr-1-P-2024-002', '00000000-0000-4000-8000-000000000402', 'P-2024-002', 'Netzausbau Süd', 'Beispiel Netze AG', 'Erika', 'Muster', '00000000-0000-4000-8000-000000000001', 0),
  ('pr-2-P-2024-001', '00000000-0000-4000-8000-000000000401', 'P-2024-001', 'Umspannwerk Nord', 'Muster Kabelbau GmbH', 'Erika', 'Muster', '00000000-0000-4000-8000-000000000002', 0),
  ('pr-3-P-2024-001', '00000000-0000-4000-8000-000000000401', 'P-2024-001', 'Umspannwerk Nord', 'Muster Kabelbau GmbH', 'Erika', 'Muster', '00000000-0000-4000-8000-000000000003', 0),
  ('pr-4-P-2024-001', '00000000-0000-4000-8000-000000000401', 'P-2024-001', 'Umspannwerk Nord', 'Muster Kabelbau GmbH', 'Erika', 'Muster', '00000000-0000-4000-8000-000000000004', 0),
  ('pr-5-P-2024-001', '00000000-0000-4000-8000-000000000401', 'P-2024-001', 'Umspannwerk Nord', 'Muster Kabelbau GmbH', 'Erika', 'Muster', '00000000-0000-4000-8000-000000000005', 0);
