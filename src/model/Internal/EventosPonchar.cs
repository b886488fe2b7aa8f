/*
 * Attendance body; EventoEliminarAsistencia fills only evenId and repId, leaving the flags false
 * and the comment null.
 */
namespace Belvara.model.Internal
{
    public class EventosPonchar
    {
        public int evenId { get; set; }
        public bool evenAsistira { get; set; }
        public bool evenPonchado { get; set; }
        public string evenComentario { get; set; }
        public int repId { get; set; }
    }
}
