using System.Threading.Tasks;
using Xamarin.Forms;

namespace Belvara.configuration
{
    /**
    Usar la Clase Preference para almacenar datos del usuario como, Coreo Electronico, Numero de Telefono
    datos del dispostivo o si el usuario es anteriormente registrado para ahorrar datos y tiempo...
    */
    public class Preference
    {
        /*
        Put: Guarda un KeyValue(String, Object)
        @PARM string key: Para almacenar un input como key.

        por Convención, key no debe estar vacío o null:
        Correcto
        public static readonly string someKEY="key";

        Incorrecto
        public static readonly string someKEY="";
        null; // Asignaciones
        */
        public static Task Put(string key, string value)
        {
            // Ejecutar Tarea Async
            return Task.Run(() =>
            {
                var application = Application.Current;

                // Busca y Almacena el "Key" con el valor "[Key]" de Application.Current.Properties
                application.Properties[key] = value;

                // The save task is started but not awaited, so the returned task can finish before
                // the properties are written to storage.
                application.SavePropertiesAsync();
            });
        }

        // Obtiene un KeyValue<String, Object>
        public static T Get<T>(string key)
        {
            var properties = Application.Current.Properties;

            if (properties.ContainsKey(key))
            {
                // The cast throws InvalidCastException when the stored value is not of type T, for
                // example a string read as int.
                return (T)properties[key];
            }
            else
            {
                // A missing key gives default(T): null for reference types, zero or false for
                // value types.
                return default(T);
            }
        }

        public static bool Remove(string key)
        {
            var properties = Application.Current.Properties;

            // Returns false both when the key is absent and when removal fails, and the change is
            // not saved to storage here.
            return properties.ContainsKey(key) && properties.Remove(key);
        }
    }
}
