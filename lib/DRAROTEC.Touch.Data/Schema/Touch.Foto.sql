-- Opzioni delle fotografie (una sola riga).
CREATE TABLE IF NOT EXISTS OpzioniFoto (
   Id INTEGER PRIMARY KEY CHECK (Id = 1),
   CartellaFotoDaAssegnare TEXT NOT NULL DEFAULT '',
   CartellaTemp TEXT NOT NULL DEFAULT '',
   EliminaFotoAssegnate INTEGER NOT NULL DEFAULT 0
);
