/*
 * Town record linked to its country; ToString returns pueNombre for display.
 */
namespace Belvara.model
{
    public class Pueblo
    {
        public int pueId;
        public Pais pais;
        public string pueNombre;

        public override string ToString()
        {
            return pueNombre;
        }
    }
}
