-- Jobs (pratiche/commesse) of the Oltre database with their vehicles and clients (with their VAT when not the
-- ordinary one), the magnet cubes, the predefined work-sheet items and the record locks that the users take
-- while they edit a job, its vehicle or its client.
-- Dates are ISO strings (yyyy-MM-dd HH:mm:ss). DocCod is also the work sheet's code (SchedaLavori.DocCod, as text).

CREATE TABLE IF NOT EXISTS Clienti (
   CliCod       INTEGER PRIMARY KEY AUTOINCREMENT,
   CliCognome   TEXT NOT NULL DEFAULT '',
   CliNome      TEXT NOT NULL DEFAULT '',
   CliTelefono  TEXT NOT NULL DEFAULT '',
   CliCellulare TEXT NOT NULL DEFAULT '',
   IvaCod       TEXT NOT NULL DEFAULT '',
   AliqIva      REAL
);

-- TipoSmalto: the value of SmaltoTypes (0 = NessunaIndicazione).
CREATE TABLE IF NOT EXISTS Veicoli (
   VeiCod      INTEGER PRIMARY KEY AUTOINCREMENT,
   Targa       TEXT NOT NULL DEFAULT '',
   Descrizione TEXT NOT NULL DEFAULT '',
   Colore      TEXT NOT NULL DEFAULT '',
   TipoSmalto  INTEGER NOT NULL DEFAULT 0,
   CliCod      INTEGER
);

-- One row a job. StatoPratica holds the state text (APPSTR_LAV_IN_CORSO, APPSTR_LAV_TERMINATE, ...);
-- TipoLavCod, RepCodCurrent and RepOrderNumber point to the work types and departments (Oltre.Anagrafiche).
CREATE TABLE IF NOT EXISTS Commesse (
   DocCod               INTEGER PRIMARY KEY AUTOINCREMENT,
   DocAnno              INTEGER NOT NULL,
   DocNumero            INTEGER NOT NULL,
   PraCod               TEXT NOT NULL DEFAULT '',
   StatoPratica         TEXT NOT NULL DEFAULT '',
   CuboMagnetico        TEXT NOT NULL DEFAULT '',
   DataEntrata          TEXT,
   DataPrevistaConsegna TEXT,
   DataFine             TEXT,
   TipoLavCod           INTEGER,
   RepCodCurrent        INTEGER,
   RepOrderNumber       INTEGER,
   VeiCod               INTEGER,
   CliCod               INTEGER,
   UNIQUE (DocAnno, DocNumero)
);

-- The magnet cubes of the workshop; a cube is free when no job in progress uses it.
CREATE TABLE IF NOT EXISTS CubiMagnetici (
   CuboMagnetico TEXT PRIMARY KEY
);

-- The predefined work-sheet items; those with Predefinita = 1 go on the sheet of every new job.
CREATE TABLE IF NOT EXISTS VociPredefinite (
   VpdKey      INTEGER PRIMARY KEY AUTOINCREMENT,
   Descrizione TEXT NOT NULL DEFAULT '',
   Quantita    REAL NOT NULL DEFAULT 1,
   Prezzo      REAL NOT NULL DEFAULT 0,
   Predefinita INTEGER NOT NULL DEFAULT 0
);

-- Locks: Tipo is 'PRATICA', 'VEICOLO' or 'CLIENTE', Chiave the DocCod, VeiCod or CliCod; Utente holds the lock.
CREATE TABLE IF NOT EXISTS Blocchi (
   Tipo     TEXT NOT NULL,
   Chiave   TEXT NOT NULL,
   Utente   TEXT NOT NULL,
   Macchina TEXT NOT NULL DEFAULT '',
   DataOra  TEXT NOT NULL,
   PRIMARY KEY (Tipo, Chiave)
);
