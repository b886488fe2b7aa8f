/*
 * Site-wide settings: a logo path and four links, loaded from the general-data reply.
 */
namespace Belvara.model
{
    public class Generales
    {
        public int id { get; set; }
        public string pathLogo { get; set; }
        public string link1 { get; set; }
        public string link2 { get; set; }
        public string link3 { get; set; }
        public string link4 { get; set; }
    }
}
