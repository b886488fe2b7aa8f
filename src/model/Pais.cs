/*
 * Country record; ToString returns paiNombre, so it appears as text wherever the object is
 * displayed.
 */
namespace Belvara.model
{
    public class Pais
    {
        public int paiId;
        public string paiNombre;

        public override string ToString()
        {
            return paiNombre;
        }
    }
}
