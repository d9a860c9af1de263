-- Terminali (TouchFlow): one row per touch terminal, with what the terminal does.
CREATE TABLE IF NOT EXISTS Terminali (
   TermCod INTEGER PRIMARY KEY,
   DescrizioneTerminale TEXT NOT NULL DEFAULT '',
   ModalitaOperativa TEXT NOT NULL DEFAULT '',
   SkinName TEXT NOT NULL DEFAULT '',
   ConBottoniEntUsc INTEGER NOT NULL DEFAULT 0,
   TimerOperazioniAbilitato INTEGER NOT NULL DEFAULT 0,
   DurataMaxInattivitaOperatoreInSecondi INTEGER NOT NULL DEFAULT 0,
   SentPSrvrName TEXT NOT NULL DEFAULT '',
   OltreDbConnStr TEXT NOT NULL DEFAULT '',
   AssociazioniTermOpeManAbilitate INTEGER NOT NULL DEFAULT 0,
   AssociazioniTermOpeLavAbilitate INTEGER NOT NULL DEFAULT 0,
   DiffAnaliticheXml TEXT
);

-- Behaviors (TouchFlow): options, window settings of a terminal (TermCod <> 0), differentiation mode, job sort
-- orders and texts of the automatic warnings. ID and Tipo hold the values of BehaviorIDs and BehaviorTypes.
CREATE TABLE IF NOT EXISTS Behaviors (
   ID INTEGER NOT NULL,
   TermCod INTEGER NOT NULL DEFAULT 0,
   Tipo INTEGER NOT NULL,
   Descrizione TEXT NOT NULL DEFAULT '',
   Abilitato INTEGER NOT NULL DEFAULT 0,
   UIControlValue TEXT NOT NULL DEFAULT '',
   TestoDelMessaggio TEXT NOT NULL DEFAULT '',
   TestoPredefinitoDelMessaggio TEXT NOT NULL DEFAULT '',
   PRIMARY KEY (ID, TermCod)
);

-- Ordinamenti delle lavorazioni (Tipo 6): UIControlValue is the ORDER BY of the jobs; one is enabled.
INSERT OR IGNORE INTO Behaviors (ID, TermCod, Tipo, Descrizione, Abilitato, UIControlValue) VALUES
   (101, 0, 6, 'Data di entrata, dalla più recente', 1, 'DataEntrata DESC'),
   (102, 0, 6, 'Data di entrata, dalla meno recente', 0, 'DataEntrata ASC'),
   (103, 0, 6, 'Numero pratica', 0, 'PraCod ASC');

-- Avvisi degli automatismi (Tipo 5): the texts the terminals show, each with its default.
INSERT OR IGNORE INTO Behaviors (ID, TermCod, Tipo, Descrizione, Abilitato, TestoDelMessaggio, TestoPredefinitoDelMessaggio) VALUES
   (201, 0, 5, 'Inattività operatore', 1, 'Nessuna operazione: la sessione dell''operatore è stata chiusa.', 'Nessuna operazione: la sessione dell''operatore è stata chiusa.'),
   (202, 0, 5, 'Entrata mancante', 1, 'Manca la timbratura di entrata dell''operatore.', 'Manca la timbratura di entrata dell''operatore.');

-- Differenziazioni (Tipo 4): one row for all terminals, whose ID is the mode; a new database starts with none
-- active, as PageSceltaDifferenziazioni would set it with no departments and no analytic terminal.
INSERT INTO Behaviors (ID, TermCod, Tipo, Descrizione) SELECT 22, 0, 4, 'Differenziazioni'
   WHERE NOT EXISTS (SELECT 1 FROM Behaviors WHERE Tipo = 4);
