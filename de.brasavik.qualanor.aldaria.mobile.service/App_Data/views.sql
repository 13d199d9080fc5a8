-- The service's per-user read tables that the jobs change are views over the main database (applied once to a new
-- service database, before the service's own tables are made, see src/Global.asax.cs). A user sees the rows of each
-- customer that dbo.UserCredits gives them a right for; Id, Version, CreatedAt and UpdatedAt come from the rows beneath.
CREATE VIEW [mobile].[aldaRia_Spulenlieferung] AS
SELECT CONCAT(uc.[User_SID], '-', sl.[Spulennummer], '-', sl.[Bewegungsnummer]) AS [Id],
       COALESCE(ps.[RowVersion], sl.[RowVersion]) AS [Version], sl.[DateCreated] AS [CreatedAt],
       CASE WHEN ps.[DateModified] > sl.[DateModified] THEN ps.[DateModified] ELSE sl.[DateModified] END AS [UpdatedAt],
       CAST(0 AS bit) AS [Deleted], sl.[Spulennummer], sl.[Bewegungsnummer], sl.[KundennummerKunde] AS [Kundennummer],
       sl.[LieferscheinnummerKunde] AS [Lieferscheinnummer], sl.[Kundenbestellzeichen] AS [BstZeichen], sl.[Lieferdatum],
       sl.[Status], sl.[WickelgutBezeichnung1] AS [Material], COALESCE(sl.[Menge], 0) AS [Lieferlaenge],
       sl.[Einheit] AS [LaengeEinheit], COALESCE(sl.[Restlaenge], sl.[Menge], 0) AS [Restlaenge],
       sl.[MaterialBezeichnungKunde] AS [MaterialIndBez],
       CAST(CASE WHEN sl.[Freimeldungsdatum] IS NULL THEN 0 ELSE 1 END AS bit) AS [IsFreigemeldet],
       ps.[Projekt_ID], p.[Bezeichnung] AS [ProjektBezeichnung], uc.[User_SID]
FROM [dbo].[SpulenlieferungPlusMaterialBezeichnungKunde] sl
JOIN (SELECT DISTINCT [User_SID], [Kundennummer] FROM [dbo].[UserCredits]) uc ON uc.[Kundennummer] = sl.[KundennummerKunde]
LEFT JOIN [dbo].[ProjektSpule] ps ON ps.[Spulennummer] = sl.[Spulennummer] AND ps.[Bewegungsnummer] = sl.[Bewegungsnummer]
LEFT JOIN [dbo].[Projekt] p ON p.[ID] = ps.[Projekt_ID];
GO
CREATE VIEW [mobile].[aldaRia_ProjektSpule] AS
SELECT CONCAT(uc.[User_SID], '-', ps.[ID]) AS [Id], ps.[RowVersion] AS [Version], ps.[DateCreated] AS [CreatedAt],
       CASE WHEN sl.[DateModified] > ps.[DateModified] THEN sl.[DateModified] ELSE ps.[DateModified] END AS [UpdatedAt],
       CAST(0 AS bit) AS [Deleted], ps.[Spulennummer], ps.[Bewegungsnummer], sl.[Menge] AS [Lieferlaenge],
       sl.[Restlaenge], sl.[Einheit] AS [LaengeEinheit], sl.[WickelgutBezeichnung1] AS [Material],
       sl.[MaterialBezeichnungKunde] AS [MaterialIndBez], ps.[Projekt_ID], s.[QUALANORType], uc.[User_SID]
FROM [dbo].[ProjektSpule] ps
JOIN [dbo].[Projekt] p ON p.[ID] = ps.[Projekt_ID]
JOIN (SELECT DISTINCT [User_SID], [Kundennummer] FROM [dbo].[UserCredits]) uc ON uc.[Kundennummer] = p.[Kundennummer]
LEFT JOIN [dbo].[SpulenlieferungPlusMaterialBezeichnungKunde] sl ON sl.[Spulennummer] = ps.[Spulennummer] AND sl.[Bewegungsnummer] = ps.[Bewegungsnummer]
LEFT JOIN [dbo].[Spule] s ON s.[Spulennummer] = ps.[Spulennummer];
GO
CREATE VIEW [mobile].[aldaRia_ProjektKonfiguration] AS
SELECT CONCAT(uc.[User_SID], '-', p.[ID]) AS [Id], p.[RowVersion] AS [Version], p.[DateCreated] AS [CreatedAt],
       p.[DateModified] AS [UpdatedAt], CAST(0 AS bit) AS [Deleted], p.[ID] AS [Item_ID], p.[Bezeichnung], k.[Firma],
       (SELECT COUNT(*) FROM [dbo].[ProjektSpule] ps WHERE ps.[Projekt_ID] = p.[ID]) AS [SpulenCount],
       p.[Kundennummer], uc.[User_SID]
FROM [dbo].[Projekt] p
JOIN [dbo].[Kunde] k ON k.[Kundennummer] = p.[Kundennummer]
JOIN (SELECT DISTINCT [User_SID], [Kundennummer] FROM [dbo].[UserCredits]) uc ON uc.[Kundennummer] = p.[Kundennummer];
GO
CREATE VIEW [mobile].[aldaRia_AbholadresseKonfiguration] AS
SELECT CONCAT(a.[ID], '-', ak.[Kundennummer]) AS [Id], a.[RowVersion] AS [Version], a.[DateCreated] AS [CreatedAt],
       a.[DateModified] AS [UpdatedAt], CAST(0 AS bit) AS [Deleted], a.[ID] AS [Item_ID], a.[Bezeichnung], a.[AdresseName],
       a.[AdresseNameZusatz], ad.[Strasse], ad.[Hausnummer], ad.[PLZ], ad.[Ort], ad.[Land_ID] AS [Land], a.[User_SID],
       ak.[Kundennummer], a.[AbholzeitMontagBisDonnerstagVon], a.[AbholzeitMontagBisDonnerstagBis], a.[AbholzeitFreitagVon],
       a.[AbholzeitFreitagBis], a.[AnsprechpartnerName], a.[AnsprechpartnerEmail], a.[AnsprechpartnerTelefon],
       (SELECT MIN(l.[Bezeichnung]) FROM [dbo].[AbholadresseLadehilfe] al JOIN [dbo].[Ladehilfe] l ON l.[ID] = al.[Ladehilfe_ID]
        WHERE al.[Abholadresse_ID] = a.[ID]) AS [Ladehilfe], a.[Bemerkung]
FROM [dbo].[Abholadresse] a
JOIN [dbo].[Adresse] ad ON ad.[ID] = a.[Adresse_ID]
JOIN [dbo].[AbholadresseKunde] ak ON ak.[Abholadresse_ID] = a.[ID]
WHERE a.[Status] = 'Aktiv';
GO
