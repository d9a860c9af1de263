-- Correspondences of the terminals (TouchFlow database): one row a link. Tipo is the value of CorrAssociazioneTypes;
-- the ids are kept as text: 1 REPARTI_TERMINALI (RepCod, TermCod), 2 worker-task on a terminal (TermCod, OpeKey,
-- AttOpeKey), 3 worker-job on a terminal (TermCod, OpeKey, DocCod), 4 worker-task in a department (RepCod, OpeKey,
-- AttOpeKey).
CREATE TABLE IF NOT EXISTS CorrispondenzeId (
   Tipo INTEGER NOT NULL,
   Id0 TEXT NOT NULL,
   Id1 TEXT NOT NULL,
   Id2 TEXT NOT NULL DEFAULT '',
   UNIQUE (Tipo, Id0, Id1, Id2)
);
