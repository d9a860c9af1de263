using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The reason of a clock-in (OreBadge.Causale).</summary>
   public enum CausaleTimbratura { Nessuna = 0, OreAssenzaGiornaliera = 1, Scarico = 2 }

   /// <summary>The state of a clock-in pair: still to assign, or closed once archived (OreBadge.Stato).</summary>
   public enum StatoTimbratura { DaAssegnare = 0, Chiusa = 1 }

   /// <summary>
   /// A pair of clock-ins (entry Inizio, exit Fine) still to assign, as PageTimbrature shows and edits it (OreBadge
   /// table). TipoOre is the kind of pair: 0 ore presenza, 1 ore lavorazioni, 2 ore azienda.
   /// </summary>
   public partial class OraBadge : INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
      }

      /// <summary>0 for a pair not yet saved.</summary>
      public long ObaKey { get; set; }

      private int m_iOpeCod;
      public int OpeCod
      {
         get { return m_iOpeCod; }
         set { m_iOpeCod = value; OnPropertyChanged("OpeCod"); }
      }

      public int TipoOre { get; set; }
      public bool IsOrePresenza { get { return TipoOre == 0; } }
      public bool IsOreLavorazioni { get { return TipoOre == 1; } }
      public bool IsOreAzienda { get { return TipoOre == 2; } }

      public CausaleTimbratura Causale { get; set; }
      public short BadgeAttCod { get; set; }
      public int DocAnno { get; set; }
      public int DocNumero { get; set; }

      private DateTime? m_Inizio;
      public DateTime? Inizio
      {
         get { return m_Inizio; }
         set { m_Inizio = value; OnPropertyChanged("Inizio"); OnPropertyChanged("Durata"); }
      }

      private DateTime? m_Fine;
      public DateTime? Fine
      {
         get { return m_Fine; }
         set { m_Fine = value; OnPropertyChanged("Fine"); OnPropertyChanged("Durata"); }
      }

      /// <summary>Fine - Inizio; zero while one of them is missing.</summary>
      public TimeSpan Durata
      {
         get { return Inizio != null && Fine != null ? Fine.Value - Inizio.Value : TimeSpan.Zero; }
      }

      /// <summary>Both clock-ins are there and the exit is not before the entry.</summary>
      public bool HasTimbratureCompilateECoerenti
      {
         get { return Inizio != null && Fine != null && Inizio.Value <= Fine.Value; }
      }

      private StatoTimbratura m_Stato;
      public StatoTimbratura Stato
      {
         get { return m_Stato; }
         set { m_Stato = value; OnPropertyChanged("Stato"); }
      }

      public bool IsModified { get; set; }
      public bool IsDeleted { get; set; }

      /// <summary>The row background (a WPF Brush) that PageTimbrature gives the pair; null for the default.</summary>
      private object m_DataRowBackgroundBrush;
      public object DataRowBackgroundBrush
      {
         get { return m_DataRowBackgroundBrush; }
         set { m_DataRowBackgroundBrush = value; OnPropertyChanged("DataRowBackgroundBrush"); }
      }

      /// <summary>A new pair inserted after this one takes its worker, kind, reason, task and job.</summary>
      public void CopyToNew(OraBadge target)
      {
         target.OpeCod = OpeCod;
         target.TipoOre = TipoOre;
         target.Causale = Causale;
         target.BadgeAttCod = BadgeAttCod;
         target.DocAnno = DocAnno;
         target.DocNumero = DocNumero;
      }
   }

   /// <summary>The pairs still to assign (HandleData.OreBadgeDaAssegnare).</summary>
   public partial class OreBadge : ObservableCollection<OraBadge>
   {
   }

   /// <summary>Presence hours archived from a presenza pair (OrePresenza table).</summary>
   public partial class OraPresenza
   {
      public DateTime? DataTimbrature { get; set; }
      public byte? OraEntrata { get; set; }
      public byte? MinEntrata { get; set; }
      public byte? OraUscita { get; set; }
      public byte? MinUscita { get; set; }
      public int OpeKey { get; set; }
      public bool IsNew { get; set; }
   }

   /// <summary>Company hours archived from an azienda pair (OreAzienda table).</summary>
   public partial class OraAzienda
   {
      public DateTime? DataTimbrature { get; set; }
      public byte Ore { get; set; }
      public byte Minuti { get; set; }
      public int OpeKey { get; set; }
      public bool IsNew { get; set; }
   }
}
