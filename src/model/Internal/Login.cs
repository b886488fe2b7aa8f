/*
 * Credentials serialized as the JSON body of the login POST.
 */
using Newtonsoft.Json;

namespace Belvara.model.Internal
{
    public class Login
    {
        public string userName { get; set; }
        public string userPassword { get; set; }
    }
}
