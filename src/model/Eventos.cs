/*
 * Event record from the API with derived display text. Raw server strings become formatted dates
 * through Functions.FormatDate, latitude and longitude parts of the GPS field, and a full banner
 * address on RestService.WEB_URL. Labels are chosen by comparing evenTipo with TipoEvento.Evento.
 * Nothing is cached: each getter recomputes from the raw fields every time it is read.
 */
using Belvara.enums;
using Belvara.utils;
using System;

namespace Belvara.model
{
    public class Eventos
    {
        private string evenTags;

        public int evenId { get; set; }
        public string evenNombre { get; set; }
        public string evenLugar { get; set; }
        public string EvenDescripcion { get; set; }
        public string evenDireccion { get; set; }
        public int evenTipo { get; set; }
        public Pais pais { get; set; }
        public Pueblo pueblo { get; set; }
        public string evenFechaInicio { get; set; }
        public string evenFechaFin { get; set; }
        public string evenLocalizacionGPS { get; set; }
        public int evenCupo { get; set; }
        public int evenCupoExtra { get; set; }
        public string evenPrecio { get; set; }
        public string evenComentario { get; set; }
        /// <summary>
        /// The getter adds the "Tags: " prefix while the setter stores the value unchanged, so
        /// reading and writing back doubles the prefix; a null value reads as "Tags: ".
        /// </summary>
        public string EventTags { get => "Tags: " + evenTags; set => evenTags = value; }
        public string representanteNombre { get; set; }
        public string auspiciado { get; set; }
        /// <summary>
        /// Any evenTipo other than TipoEvento.Evento gets the presenter text, and
        /// EvenTipoDescripcion labels it "SEMINARIO" by the same test.
        /// </summary>
        public string tipoEventoDesc => evenTipo == (int)TipoEvento.Evento ? "Auspiciado por: " + auspiciado : "Impartido por: " + representanteNombre;

        /// <summary>
        /// A value of exactly "0|0" counts as having no location.
        /// </summary>
        public bool TieneGeoReferencia => !string.IsNullOrWhiteSpace(evenLocalizacionGPS) && evenLocalizacionGPS != "0|0" && !string.IsNullOrEmpty(evenLocalizacionGPS);

        /// <summary>
        /// The GPS text is split on "|" and the second part is returned; for "12.5|40.1"
        /// EvenLatitud is "40.1" and EvenLongitud is "12.5". Text without a pipe gives "" for both.
        /// </summary>
        public string EvenLatitud
        {
            get
            {
                if (string.IsNullOrWhiteSpace(evenLocalizacionGPS)) return "";

                var geo = evenLocalizacionGPS.Split(new string[] { "|" }, StringSplitOptions.None);

                if (geo.Length > 1)
                    return geo[1];

                return "";
            }
        }
        public string EvenLongitud
        {
            get
            {
                if (string.IsNullOrWhiteSpace(evenLocalizacionGPS)) return "";

                var geo = evenLocalizacionGPS.Split(new string[] { "|" }, StringSplitOptions.None);

                if (geo.Length > 1)
                    return geo[0];

                return "";
            }
        }

        public string evenPathBanner { get; set; }
        /// <summary>
        /// An empty or null path yields the literal "not_found" instead of an address, and
        /// ImgOpacity then drops to 0.3.
        /// </summary>
        public string BannerUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(evenPathBanner))
                    return services.RestService.WEB_URL + "/" + evenPathBanner;
                else
                    return "not_found";
            }
        }

        public double ImgOpacity
        {
            get
            {
                return !string.IsNullOrEmpty(this.evenPathBanner) ? 1.0 : 0.3;
            }
        }

        public string FechaInicio { get => Functions.FormatDate(this.evenFechaInicio, "d MMM yyyy - h:mm tt"); }
        /// <summary>
        /// Null text, or text of up to 100 characters, is returned as is; longer text keeps its
        /// first 100 characters plus " ...", so 150 characters become 104.
        /// </summary>
        public string EvenComentarioResume => this.evenComentario == null || this.evenComentario.Length <= 100 ? this.evenComentario : this.evenComentario.Substring(0, 100) + " ...";

        public string EvenTipoDescripcion => evenTipo == (int)TipoEvento.Evento ? "EVENTO" : "SEMINARIO";

        public string FechaInicioSinHora => Functions.FormatDate(this.evenFechaInicio, "d MMM yyyy");

        /// <summary>
        /// Start and end are compared by day only. On the same day only the two times are shown;
        /// otherwise the end part also carries its day, month and year.
        /// </summary>
        public string FechaFinDetalle
        {
            get
            {
                if (Functions.FormatDate(this.evenFechaInicio, "d MMM yyyy") == Functions.FormatDate(this.evenFechaFin, "d MMM yyyy"))
                {
                    return Functions.FormatDate(this.evenFechaInicio, "h:mm tt") + " - " + Functions.FormatDate(this.evenFechaFin, "h:mm tt");
                }
                else
                {
                    return Functions.FormatDate(this.evenFechaInicio, "h:mm tt") + " - " + Functions.FormatDate(this.evenFechaFin, "d MMM yyyy - h:mm tt");
                }
            }
        }

        /// <summary>
        /// DateTime.Parse uses the current culture and throws on null or unparseable text.
        /// </summary>
        public DateTime FechaInicioObj
        {
            get
            {
                return DateTime.Parse(this.evenFechaInicio);
            }
        }
    }
}
