/*
 * Attendance check reply; ValidarAsistenciaEvento reads only evenAsistira, treating a null reply
 * as false.
 */
namespace Belvara.model.Internal
{
    public class EventosValidarAsistencia
    {
        public int evenId { get; set; }
        public int repId { get; set; }
        public bool evenAsistira { get; set; }
        public bool evenPonchado { get; set; }
    }
}
