using Belvara.model;

/***
* La clase Constants contiene constantes (Nombres en Camel case) y variables (Nombre de variables en camel case) globales
* que son usados por muchas clases de la aplicación.
***/

///Belvara Namespace
///<summary>
///Contiene las constantes y variables globales de utilidad
///<para>Clases que tiene: <see cref="configuration"/>, <see cref="Constants"/>, <see cref="Preference"/></para>
///</summary>

namespace Belvara.configuration
{
    public class Constants
    {
        /// <summary>
        /// Shared by every class and starts as null until a representative is assigned.
        /// </summary>
        public static Representantes CurrentUser;

        /// <summary>
        /// The private constructor stops instances; all members are static.
        /// </summary>
        private Constants()
        {
        }

        public static bool InvalidToken { get; set; }
    }
}
