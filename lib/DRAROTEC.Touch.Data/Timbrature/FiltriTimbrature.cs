using System;
using System.ComponentModel;
using System.Text;
using Res = DRAROTEC.Touch.Resources.Properties.Resources;

namespace DRAROTEC.Touch.Data
{
   /// <summary>The date presets of the clock-ins filter (PageTimbrature's RAD_* buttons, by the name after "RAD_").</summary>
   public enum PeriodiDataInizio { SCEGLI, OGGI, LAST_2GG, THIS_WEEK, CURR_MESE, LAST_MESE }

   /// <summary>
   /// The filters of PageTimbrature (HandleData.FiltriTimbrature): the kind of pairs (FilterBySelectedIndex 0 ore
   /// presenza, 1 ore lavorazioni, 2 ore azienda), the start-date range, the vehicle and plate of the job, the sort and
   /// the two row colours of the grid.
   /// </summary>
   public partial class FiltriTimbrature : INotifyPropertyChanged
   {
      public FiltriTimbrature()
      {
         SortDescriptionPropertyName = "";
         SortDescriptionDirection = ListSortDirection.Ascending;
         FirstDataRowBackgroundBrush = SecondDataRowBackgroundBrush = GetWpfBrush("Transparent");
         ResetFiltri();
      }

      public event PropertyChangedEventHandler PropertyChanged;

      protected void OnPropertyChanged(string strName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
      }

      private int m_iFilterBySelectedIndex;
      public int FilterBySelectedIndex
      {
         get { return m_iFilterBySelectedIndex; }
         set { m_iFilterBySelectedIndex = value; OnPropertyChanged("FilterBySelectedIndex"); OnPropertyChanged("IsGestioneTimbratureLavorazioni"); }
      }

      public bool IsGestioneTimbratureLavorazioni { get { return FilterBySelectedIndex == 1; } }

      private bool m_bIsFiltroDataInizio;
      public bool IsFiltroDataInizio
      {
         get { return m_bIsFiltroDataInizio; }
         set { m_bIsFiltroDataInizio = value; OnPropertyChanged("IsFiltroDataInizio"); OnPropertyChanged("DescrizioneFiltri"); }
      }

      private DateTime? m_DaDataInizio;
      public DateTime? DaDataInizio
      {
         get { return m_DaDataInizio; }
         set { m_DaDataInizio = value; OnPropertyChanged("DaDataInizio"); OnPropertyChanged("DescrizioneFiltri"); }
      }

      private DateTime? m_ADataInizio;
      public DateTime? ADataInizio
      {
         get { return m_ADataInizio; }
         set { m_ADataInizio = value; OnPropertyChanged("ADataInizio"); OnPropertyChanged("DescrizioneFiltri"); }
      }

      private string m_strVeiDescr = "";
      public string VeiDescr
      {
         get { return m_strVeiDescr; }
         set { m_strVeiDescr = value ?? ""; OnPropertyChanged("VeiDescr"); OnPropertyChanged("DescrizioneFiltri"); }
      }

      private string m_strTarga = "";
      public string Targa
      {
         get { return m_strTarga; }
         set { m_strTarga = value ?? ""; OnPropertyChanged("Targa"); OnPropertyChanged("DescrizioneFiltri"); }
      }

      /// <summary>The first sort of the grid, kept between visits of the page; "" for none.</summary>
      public string SortDescriptionPropertyName { get; set; }
      public ListSortDirection SortDescriptionDirection { get; set; }

      /// <summary>
      /// The two row colours of the grid: WPF SolidColorBrushes, which this library doesn't reference (hence dynamic).
      /// They start transparent.
      /// </summary>
      public dynamic FirstDataRowBackgroundBrush { get; set; }
      public dynamic SecondDataRowBackgroundBrush { get; set; }

      private static object GetWpfBrush(string strName)
      {
         Type brushes = Type.GetType("System.Windows.Media.Brushes, PresentationCore", false);
         return brushes != null ? brushes.GetProperty(strName).GetValue(null) : null;
      }

      /// <summary>The filters in force, as the page shows them next to the kind of pairs.</summary>
      public string DescrizioneFiltri
      {
         get
         {
            StringBuilder sb = new StringBuilder();
            if (IsFiltroDataInizio && (DaDataInizio != null || ADataInizio != null))
               sb.Append(Res.APPSTR_TIMBR_FILTRO_DATA.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, DaDataInizio != null ? DaDataInizio.Value.ToShortDateString() : "...")
                                                     .Replace(Res.APPSTR_PLACEHOLDER_PARAM2, ADataInizio != null ? ADataInizio.Value.ToShortDateString() : "..."));
            if (VeiDescr.Trim().Length > 0)
               sb.Append(sb.Length > 0 ? "; " : "").Append(Res.APPSTR_TIMBR_FILTRO_VEICOLO.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, VeiDescr.Trim()));
            if (Targa.Trim().Length > 0)
               sb.Append(sb.Length > 0 ? "; " : "").Append(Res.APPSTR_TIMBR_FILTRO_TARGA.Replace(Res.APPSTR_PLACEHOLDER_PARAM1, Targa.Trim()));
            return sb.Length > 0 ? sb.ToString() : Res.APPSTR_TIMBR_NESSUN_FILTRO;
         }
      }

      /// <summary>The default filters: no date filter (its range set to today), no vehicle, no plate.</summary>
      public void ResetFiltri()
      {
         IsFiltroDataInizio = false;
         SetPeriodoDataInizio(PeriodiDataInizio.OGGI);
         VeiDescr = "";
         Targa = "";
      }

      /// <summary>Sets the start-date range of a preset; SCEGLI leaves the dates to the user.</summary>
      public void SetPeriodoDataInizio(PeriodiDataInizio periodo)
      {
         DateTime oggi = DateTime.Today;
         DateTime inizioMese = new DateTime(oggi.Year, oggi.Month, 1);
         switch (periodo)
         {
            case PeriodiDataInizio.OGGI:
               DaDataInizio = ADataInizio = oggi;
               break;
            case PeriodiDataInizio.LAST_2GG:
               DaDataInizio = oggi.AddDays(-1);
               ADataInizio = oggi;
               break;
            case PeriodiDataInizio.THIS_WEEK:
               // The week starts on Monday.
               DaDataInizio = oggi.AddDays(-(((int)oggi.DayOfWeek + 6) % 7));
               ADataInizio = oggi;
               break;
            case PeriodiDataInizio.CURR_MESE:
               DaDataInizio = inizioMese;
               ADataInizio = inizioMese.AddMonths(1).AddDays(-1);
               break;
            case PeriodiDataInizio.LAST_MESE:
               DaDataInizio = inizioMese.AddMonths(-1);
               ADataInizio = inizioMese.AddDays(-1);
               break;
         }
      }
   }
}
