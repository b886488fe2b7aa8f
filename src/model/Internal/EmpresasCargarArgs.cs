/*
 * Company search arguments; defaults request page 1 of 50 items with state 1.
 */
namespace Belvara.model.Internal
{
    public class EmpresasCargarArgs
    {
        public string empNombre { get; set; }
        public int pageNumber { get; set; } = 1;
        public int pageSize { get; set; } = 50;
        public int empEstado { get; set; } = 1;
    }
}
