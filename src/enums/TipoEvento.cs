namespace Belvara.enums
{
    /// <summary>
    /// The evenTipo of an event; Eventos.EvenTipoDescripcion calls 1 "EVENTO".
    /// </summary>
    public enum TipoEvento
    {
        Evento = 1
    }
}
