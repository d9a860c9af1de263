namespace DRAROTEC.Touch.Data
{
   /// <summary>Paint types of a vehicle (Veicoli.TipoSmalto).</summary>
   public enum SmaltoTypes { NessunaIndicazione = 0, Pastello = 1, Metallizzato = 2, Perlato = 3, Opaco = 4 }

   /// <summary>
   /// The sort of the job list (PageLavorazioni). The first member is the sort a new session starts with.
   /// </summary>
   public enum SortCommesseTypes
   {
      DataPrevistaConsegnaAsc, DataPrevistaConsegnaDesc, CuboMagneticoAsc, CuboMagneticoDesc, DescrizioneVeicoloAsc, DescrizioneVeicoloDesc,
      TargaAsc, TargaDesc, RepartoAsc, RepartoDesc, StatoLavAsc, StatoLavDesc
   }

   /// <summary>Where the click that picks a job in a list came from: Keyboard takes the list's selected item
   /// (Return and mouse-up), OurButton the item that holds the clicked row button.</summary>
   public enum ListBoxItemClickSources { Keyboard, OurButton }

   /// <summary>Outcome of a lock attempt: Nessuna when it succeeded.</summary>
   public enum NotificheIO { Nessuna, LockedByAnotherUser, Errore }
}
