-- Timbrature (clock-ins), in the Oltre database.
-- OreBadge: the raw clock-in pairs still to assign (PageTimbrature). TipoOre is the kind of pair, as the index of
-- the page's filter: 0 ore presenza, 1 ore lavorazioni, 2 ore azienda. Causale and Stato hold the values of the
-- enums CausaleTimbratura (0 none, 1 OreAssenzaGiornaliera, 2 Scarico) and StatoTimbratura (0 DaAssegnare,
-- 1 Chiusa). Inizio/Fine are ISO date-times ("yyyy-MM-dd HH:mm:ss"); Fine is NULL while the pair is open.
-- DocAnno/DocNumero name the job (pratica) of a lavorazioni pair, 0 when none; BadgeAttCod the task.
CREATE TABLE IF NOT EXISTS OreBadge (
   ObaKey INTEGER PRIMARY KEY AUTOINCREMENT,
   OpeCod INTEGER NOT NULL,
   TipoOre INTEGER NOT NULL DEFAULT 0,
   Causale INTEGER NOT NULL DEFAULT 0,
   Inizio TEXT NULL,
   Fine TEXT NULL,
   Stato INTEGER NOT NULL DEFAULT 0,
   BadgeAttCod INTEGER NOT NULL DEFAULT 0,
   DocAnno INTEGER NOT NULL DEFAULT 0,
   DocNumero INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IF NOT EXISTS IX_OreBadge_OpeCod ON OreBadge (OpeCod, TipoOre, Stato);

-- OrePresenza: presence hours archived from the presenza pairs (one row per day's entry/exit of a worker).
-- Esportata is set once the row has been written to Selesta (ExportToSelesta).
CREATE TABLE IF NOT EXISTS OrePresenza (
   OprKey INTEGER PRIMARY KEY AUTOINCREMENT,
   OpeKey INTEGER NOT NULL,
   DataTimbrature TEXT NULL,
   OraEntrata INTEGER NULL,
   MinEntrata INTEGER NULL,
   OraUscita INTEGER NULL,
   MinUscita INTEGER NULL,
   Esportata INTEGER NOT NULL DEFAULT 0
);

-- OreAzienda: company hours archived from the azienda pairs (duration as hours and minutes).
CREATE TABLE IF NOT EXISTS OreAzienda (
   OazKey INTEGER PRIMARY KEY AUTOINCREMENT,
   OpeKey INTEGER NOT NULL,
   DataTimbrature TEXT NULL,
   Ore INTEGER NOT NULL DEFAULT 0,
   Minuti INTEGER NOT NULL DEFAULT 0
);
