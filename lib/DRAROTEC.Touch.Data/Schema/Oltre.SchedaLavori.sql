-- Voci delle schede lavori, stato di ricalcolo delle schede, fotografie delle pratiche, ordini ricambi.
CREATE TABLE IF NOT EXISTS VociSchedaLavori (
   VocKey INTEGER PRIMARY KEY AUTOINCREMENT,
   DocCod TEXT NOT NULL,
   Descrizione TEXT NOT NULL DEFAULT '',
   Quantita REAL NOT NULL DEFAULT 0,
   Prezzo REAL NOT NULL DEFAULT 0,
   AliqIva REAL NOT NULL DEFAULT 0,
   IvaCod TEXT NOT NULL DEFAULT '',
   OpeKey INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IF NOT EXISTS IX_VociSchedaLavori_DocCod ON VociSchedaLavori (DocCod);
CREATE TABLE IF NOT EXISTS SchedeLavoriRicalcolo (
   DocCod TEXT PRIMARY KEY,
   DaRicalcolare INTEGER NOT NULL DEFAULT 0,
   DataModifica TEXT
);
CREATE TABLE IF NOT EXISTS FotoPratiche (
   FotoKey INTEGER PRIMARY KEY AUTOINCREMENT,
   PraCod TEXT NOT NULL,
   NomeFile TEXT NOT NULL DEFAULT '',
   Immagine BLOB,
   DataIns TEXT
);
CREATE INDEX IF NOT EXISTS IX_FotoPratiche_PraCod ON FotoPratiche (PraCod);
CREATE TABLE IF NOT EXISTS OrdiniRicambi (
   PraCod TEXT PRIMARY KEY,
   NumOrdine TEXT NOT NULL DEFAULT '',
   DataOrdine TEXT,
   Fornitore TEXT NOT NULL DEFAULT '',
   StatoRicevimento INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS RigheOrdiniRicambi (
   RigaKey INTEGER PRIMARY KEY AUTOINCREMENT,
   PraCod TEXT NOT NULL,
   CodArticolo TEXT NOT NULL DEFAULT '',
   Descrizione TEXT NOT NULL DEFAULT '',
   Quantita REAL NOT NULL DEFAULT 0
);
