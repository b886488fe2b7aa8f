/*
 * Company record from the API plus derived display values: a location line, a full logo address on
 * the web host, and flags and opacity that depend on whether the website, email and logo fields
 * are filled.
 */
namespace Belvara.model
{
    public class Empresa
    {
        public int empId { get; set; }
        public string empNombre { get; set; }
        public string empReferencia { get; set; }
        public string empDireccion { get; set; }
        public string empDireccion2 { get; set; }
        public int pueId { get; set; }
        public int paiId { get; set; }
        public string paiNombre { get; set; }
        public string pueNombre { get; set; }
        public string empEmail { get; set; }
        /// <summary>
        /// Town then country, joined by ", "; a blank town gives only the country, e.g. pueNombre
        /// "Norte" and paiNombre "Sur" give "Norte, Sur".
        /// </summary>
        public string empUbicacion
        {
            get
            {
                return (!string.IsNullOrWhiteSpace(this.pueNombre) ? this.pueNombre + ", " : "") + this.paiNombre;
            }
        }
        public string responsable { get; set; }
        public int empEstado { get; set; }
        public string empZipCode { get; set; }
        public string empTelefono { get; set; }
        public string empFax { get; set; }
        public string empLogo { get; set; }
        public string empWebSite { get; set; }

        public string EmpLogoPath
        {
            get
            {
                // A missing logo returns the literal "not_found" so bindings still get a string,
                // and ImgOpacity dims that case to 0.3.
                if (!string.IsNullOrEmpty(empLogo))
                    return services.RestService.WEB_URL + "/" + empLogo;
                else
                    return "not_found";
            }
        }

        public bool LinkVisible => !string.IsNullOrWhiteSpace(empWebSite);

        public bool HasEmail => !string.IsNullOrWhiteSpace(empEmail) && !string.IsNullOrEmpty(empEmail);

        public double ImgOpacity => !string.IsNullOrEmpty(empLogo) ? 1.0 : 0.3;
    }
}
