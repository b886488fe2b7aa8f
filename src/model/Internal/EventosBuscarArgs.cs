/*
 * Event search criteria. fechaInicio and fechaFin are produced as year-month-day text only when
 * EnableDates or FilterNear is set; otherwise they are null and GetEventos leaves them out of the
 * query. The DateTime defaults capture the moment of construction, and paiId and pueId default to
 * -1.
 */
using System;
using Belvara.enums;
namespace Belvara.model.Internal
{
    public class EventosBuscarArgs
    {
        public bool EnableDates;
        public bool FilterNear;
        public string evenNombre { get; set; }
        public string evenLugar { get; set; }
        public int paiId { get; set; } = -1;
        public int pueId { get; set; } = -1;
        public string fechaInicio => (EnableDates || FilterNear) ? StartDate.ToString("yyyy-MM-dd") : null;
        public string fechaFin => (EnableDates || FilterNear) ? EndDate.ToString("yyyy-MM-dd") : null;
        public int estado { get; set; } = 1;
        public int evenTipo { get; set; } = (int)TipoEvento.Evento;
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now;
        public DateTime MinimunEndDate { get; set; } = DateTime.Now;
    }
}
