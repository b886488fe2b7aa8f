/*
 * User profile exchanged with the API. LogIn deserializes it from the reply and attaches Token,
 * while registration and profile updates send it as JSON. Dates arrive as strings, and
 * FechaNacimiento, EsNuevoUsuario and Token are extra members filled on the app side.
 */
using Newtonsoft.Json;
using System;

namespace Belvara.model
{
    public class Representantes
    {
        public int repId { get; set; }
        public string repNombre { get; set; }
        public string repApellidos { get; set; }
        /// <summary>
        /// Joined with one space, so a null surname leaves a trailing space.
        /// </summary>
        public string repNombreCompleto => repNombre + " " + repApellidos;
        public string repLicenciaNum { get; set; }
        public string repDireccion { get; set; }
        public string repFechaNacimiento { get; set; }
        public string RepZipCode { get; set; }
        public int paiId { get; set; }
        public int pueId { get; set; }
        public string repTelefono { get; set; }
        public string repEmail { get; set; }
        public string repDocumentoId { get; set; }
        public int repTipo { get; set; }
        public int profesion { get; set; }
        public string repUserName { get; set; }
        public string repUserPassword { get; set; }
        public int repEstado { get; set; }
        public string actualizadoPor { get; set; }
        public string fechaActualizacion { get; set; }
        public string creadoPor { get; set; }
        public string fechaCreacion { get; set; }

        public DateTime FechaNacimiento { get; set; }

        public bool EsNuevoUsuario { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, but every member is a value type or an immutable
        /// string, so edits to the copy never reach the original.
        /// </summary>
        public Representantes Copy()
        {
            return MemberwiseClone() as Representantes;
        }
    }
}
