-- Workers (operai), their tasks (mansioni) and the base activities of the tasks, in the Oltre database.
-- Dates are ISO strings (yyyy-MM-dd). OpeCod is the worker's badge code (the clock-ins refer to it).
-- IsCancellato: the row was deleted from the program and is no longer loaded.
CREATE TABLE IF NOT EXISTS Operai (
   OpeKey INTEGER PRIMARY KEY AUTOINCREMENT,
   OpeCod INTEGER NOT NULL DEFAULT 0,
   OpeNome TEXT NOT NULL DEFAULT '',
   Indirizzo TEXT NOT NULL DEFAULT '',
   Citta TEXT NOT NULL DEFAULT '',
   CodFisc TEXT NOT NULL DEFAULT '',
   DataNascita TEXT NULL,
   DataAssunzione TEXT NULL,
   PercOreProd INTEGER NOT NULL DEFAULT 0,
   IsOperaio INTEGER NOT NULL DEFAULT 0,
   IsImpiegato INTEGER NOT NULL DEFAULT 0,
   Pin TEXT NOT NULL DEFAULT '',
   Coniugato INTEGER NOT NULL DEFAULT 0,
   ConiugeACarico INTEGER NOT NULL DEFAULT 0,
   NumFigli INTEGER NOT NULL DEFAULT 0,
   NumFigliACarico INTEGER NOT NULL DEFAULT 0,
   Telefono TEXT NOT NULL DEFAULT '',
   Cellulare TEXT NOT NULL DEFAULT '',
   AttOpeKey INTEGER NOT NULL DEFAULT 0,
   Foto BLOB NULL,
   IsCancellato INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS AttivitaBase (
   AttBaseCod INTEGER PRIMARY KEY,
   AttBaseDescr TEXT NOT NULL DEFAULT '',
   Icona BLOB NULL
);

-- AttOpeCod 1-8: the predefined tasks, which the program doesn't edit; new tasks take the next code from 9.
CREATE TABLE IF NOT EXISTS AttivitaOperai (
   AttOpeKey INTEGER PRIMARY KEY AUTOINCREMENT,
   AttOpeCod INTEGER NOT NULL,
   AttOpeDescr TEXT NOT NULL DEFAULT '',
   AttBaseCod INTEGER NOT NULL DEFAULT 0,
   IsCancellato INTEGER NOT NULL DEFAULT 0
);

-- The base activities that MansioneWnd offers for a task (a new database has those of a body shop).
INSERT OR IGNORE INTO AttivitaBase (AttBaseCod, AttBaseDescr) VALUES
   (1, 'Smontaggio'), (2, 'Lattoneria'), (3, 'Preparazione'), (4, 'Verniciatura'),
   (5, 'Montaggio'), (6, 'Lucidatura'), (7, 'Meccanica'), (8, 'Lavaggio');
