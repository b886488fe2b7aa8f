/*
 * Wraps the backend HTTP API: login, profile update, registration, password recovery, attendance,
 * and lookups of events, companies, countries and towns. One HttpClient per instance holds the
 * base address and a bearer Authorization header, taken from Constants.CurrentUser at construction
 * and replaced by LogIn. Each public method runs inside Task.Run and blocks on .Result, so its
 * Task ends only after the body is read. Most calls pass the response through ValidateToken, whose
 * TokenException on a 401 reaches callers unchanged, except from LogIn and CargarGenerales.
 */
using Belvara.configuration;
using Belvara.model;
using Belvara.model.Internal;
using Belvara.utils;
using Belvara.viewmodels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Belvara.services
{
    public class RestService
    {
        /// <summary>
        /// Holds the shared request state: the base address plus the default Authorization header
        /// that every call relies on and that LogIn swaps.
        /// </summary>
        HttpClient client;
        /// <summary>
        /// Read once per process from the BELVARA_API_URL environment variable, with a fixed
        /// fallback when it is unset.
        /// </summary>
        private static readonly string URL = Environment.GetEnvironmentVariable("BELVARA_API_URL") ?? "https://api.eventportal.example";

        /// <summary>
        /// Web host that model classes join with "/" to relative logo and banner paths to build
        /// image addresses.
        /// </summary>
        public const string WEB_URL = "http://app.eventportal.example";

        public RestService()
        {
            client = new HttpClient()
            {
                BaseAddress = new Uri(URL)
            };

            // Without a current user the client starts with no Authorization header, so calls made
            // before LogIn go out without a token.
            if (Constants.CurrentUser != null)
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Constants.CurrentUser.Token);
        }

        /// <summary>
        /// Posts the credentials and returns the deserialized representante with its token
        /// attached; the reply must be an object with "representante" and "token" keys. A 400
        /// becomes the wrong-credentials message. Any other failure status, or an empty body,
        /// raises TokenException internally, which the catch turns into a plain Exception with the
        /// same message, so callers never receive a TokenException from here.
        /// </summary>
        public Task<Representantes> LogIn(string user, string pass)
        {
            return Task.Run(() =>
            {
                try
                {
                    var login = new Login { userName = user, userPassword = pass };

                    var json = JsonConvert.SerializeObject(login);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                    var urlApi = @"/api/representantes/login";


                    var response = this.client.PostAsync(urlApi, httpContent);

                    // Tested before the general success check so that a 400 gets the credentials
                    // message rather than the generic one.
                    if (response.Result.StatusCode == HttpStatusCode.BadRequest)
                        throw new Exception("Usuario o contraseña incorrectos");

                    if (!response.Result.IsSuccessStatusCode)
                        throw new TokenException("Error procesando datos, favor intente mas tarde.");

                    var respString = response.Result.Content.ReadAsStringAsync().Result;

                    if (string.IsNullOrEmpty(respString))
                        throw new TokenException("Error cargando los datos del usuario");

                    var objResponse = JObject.Parse(respString);

                    var retValue = JsonConvert.DeserializeObject<Representantes>(objResponse["representante"].ToString());

                    // When deserialization yields null, null is returned and the header and
                    // general data are left as they were.
                    if (retValue != null)
                    {
                        retValue.Token = objResponse["token"].ToString();

                        // The old token is removed first so that the header holds only the new
                        // one.
                        if (client.DefaultRequestHeaders.Contains("Authorization"))
                            client.DefaultRequestHeaders.Remove("Authorization");

                        this.client.DefaultRequestHeaders.Add("Authorization", "Bearer " + retValue.Token);
                        // Started without being awaited: LogIn returns while the general data is
                        // still loading, and its failures are only written to the console. It runs
                        // after the header change, so its request carries the new token.
                        this.CargarGenerales();
                    }
                    return retValue;

                }
                catch (Exception ex)
                {
                    // Exact type comparison: a TokenException is rethrown as a plain Exception
                    // that keeps only the message.
                    if (ex.GetType() == typeof(TokenException))
                        throw new Exception(ex.Message);

                    throw ex;
                }

            });



        }

        /// <summary>
        /// Sends the whole object as JSON with PUT to a path ending in its repId. A 401 surfaces as
        /// TokenException. Every other failure, including a non-success reply whose body becomes
        /// the message, is written to the console and replaced by a fixed update-error message.
        /// </summary>
        public Task ActualizarDatosUsuario(Representantes datos)
        {
            return Task.Run(() => 
            {
                try
                {
                    var json = JsonConvert.SerializeObject(datos);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");


                    var urlApi = @"/api/representantes/" + datos.repId;

                    var response = this.client.PutAsync(urlApi, httpContent);
                    ValidateToken(response.Result);

                    if (!response.Result.IsSuccessStatusCode)
                        throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                    response.Result.EnsureSuccessStatusCode();
                }
                catch(Exception e)
                {
                    if (e.GetType() == typeof(TokenException)) throw e;
                    else
                    {
                        Console.Write(e.Message);
                        throw new Exception("Error actualizando datos del usuario en el servidor");
                    }
                }
            });
        }

        /// <summary>
        /// Posts the new account as JSON without a token check. Messages taken from the server body
        /// are passed through, and a blank message is replaced by a fixed registration-error text.
        /// </summary>
        public Task RegistrarUsuario(Representantes datos)
        {
            return Task.Run(() =>
            {
                try
                {
                    // This overwrites the password on the caller's object with Functions.ToMd5 of
                    // it before serializing, so passing the same object again would transform the
                    // already transformed value.
                    datos.repUserPassword = Functions.ToMd5(datos.repUserPassword);

                    var json = JsonConvert.SerializeObject(datos);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");


                    var urlApi = @"/api/representantes/RegistroUsuarioMovil";

                    var response = this.client.PostAsync(urlApi, httpContent);

                    // A 400 with a non-blank body throws that text. A 400 with a blank body falls
                    // through to the next check, which throws the blank body, and the catch then
                    // substitutes the fixed message.
                    if (response.Result.StatusCode == HttpStatusCode.BadRequest)
                    {
                        var msn = response.Result.Content.ReadAsStringAsync().Result;

                        if (!string.IsNullOrWhiteSpace(msn))
                            throw new Exception(msn);
                    }

                    if (!response.Result.IsSuccessStatusCode)
                        throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                }
                catch(Exception e)
                {
                    // Every exception, including network failures from .Result, is rewrapped as a
                    // plain Exception, so only its message reaches the caller.
                    if (string.IsNullOrWhiteSpace(e.Message))
                        throw new Exception("Error registrando el usuario, intente de nuevo");
                    else
                        throw new Exception(e.Message);
                }
            });
        }

        /// <summary>
        /// Posts with no body and the URL-encoded email in the query string, and a non-success
        /// reply throws with the response body as its message. There is no token check or catch, so
        /// network failures reach the caller as the AggregateException thrown by .Result.
        /// </summary>
        public Task RecuperarContrasena(string email)
        {
            return Task.Run(() =>
            {
                var response = this.client.PostAsync("/api/representantes/RecuperarContrasena?email=" + HttpUtility.UrlEncode(email), null);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);
            });
        }

        /// <summary>
        /// Removes the current user's attendance for an event, so Constants.CurrentUser must be
        /// set. HttpClient's DeleteAsync takes no content, so a DELETE HttpRequestMessage is built
        /// to carry evenId and repId as a JSON body. The relative Uri resolves against BaseAddress.
        /// </summary>
        public Task EventoEliminarAsistencia(int evenId)
        {
            return Task.Run(() =>
            {
                try
                {
                    var delete = new EventosPonchar { evenId = evenId, repId = Constants.CurrentUser.repId };

                    var json = JsonConvert.SerializeObject(delete);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                    var urlApi = new System.Uri(@"/api/EventoParticipantes/", UriKind.Relative);

                    var response = this.client.SendAsync(new HttpRequestMessage
                    {
                        Method = HttpMethod.Delete,
                        RequestUri = urlApi,
                        Content = httpContent
                    });

                    ValidateToken(response.Result);
                    response.Result.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(TokenException)) throw e;
                    else
                    {
                        Console.Write(e.Message);
                        throw new Exception("Error desmarcando asistencia en el evento, intente de nuevo");
                    }
                }
            });
        }

        /// <summary>
        /// Posts the attendance record. excepcionDetallada marks that the exception about to be
        /// thrown carries the server's 400 text, so the catch passes it through instead of the
        /// fixed message. A 400 with a blank body reaches EnsureSuccessStatusCode and gets the
        /// fixed message instead.
        /// </summary>
        public Task EventoMarcarAsistencia(EventosPonchar content)
        {
            return Task.Run(() =>
            {
                bool excepcionDetallada = false;

                try
                {
                    
                    var json = JsonConvert.SerializeObject(content);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");


                    var urlApi = @"/api/EventoParticipantes/";

                    var response = this.client.PostAsync(urlApi, httpContent);
                    ValidateToken(response.Result);

                    if (response.Result.StatusCode == HttpStatusCode.BadRequest)
                    {
                        var msn = response.Result.Content.ReadAsStringAsync().Result;

                        if (!string.IsNullOrWhiteSpace(msn))
                        {
                            excepcionDetallada = true;
                            throw new Exception(msn);
                        }
                    }

                    response.Result.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(TokenException) || excepcionDetallada) throw e;
                    else
                    {
                        Console.Write(e.Message);
                        throw new Exception("Error marcando asistencia en el evento, intente de nuevo");
                    }
                }
            });
        }

        /// <summary>
        /// This follows the same flow as EventoMarcarAsistencia but uses PUT and reports the
        /// outcome. It returns true on success and false for ordinary failures, which are logged to
        /// the console, while a 401 or a 400 with text still throws. For example, a 500 reply makes
        /// EnsureSuccessStatusCode throw, and the catch returns false.
        /// </summary>
        public Task<bool> EventoPonchar(EventosPonchar content)
        {
            return Task.Run(() =>
            {
                bool excepcionDetallada = false;

                try
                {
                    var json = JsonConvert.SerializeObject(content);
                    var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                    var urlApi = @"/api/EventoParticipantes/";

                    var response = this.client.PutAsync(urlApi, httpContent);
                    ValidateToken(response.Result);


                    if (response.Result.StatusCode == HttpStatusCode.BadRequest)
                    {
                        var msn = response.Result.Content.ReadAsStringAsync().Result;

                        if (!string.IsNullOrWhiteSpace(msn))
                        {
                            excepcionDetallada = true;
                            throw new Exception(msn);
                        }
                    }

                    response.Result.EnsureSuccessStatusCode();

                    return true;
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(TokenException) || excepcionDetallada) throw e;
                    else
                    {
                        Console.Write(e.Message);
                        return false;
                    }
                }
            });
        }

        /// <summary>
        /// Builds the event query string. Page 1, page size 75, evenTipo 1 and estado 1 are written
        /// literally, and paiId and pueId are always sent. Name, place and date bounds are appended
        /// URL-encoded only when non-empty. With only evenNombre "feria" set, the query ends
        /// "&amp;paiId=-1&amp;pueId=-1&amp;evenNombre=feria". The reply is a paged object whose
        /// "results" array is deserialized, and there is no catch, so errors reach the caller.
        /// </summary>
        public Task<List<Eventos>> GetEventos(EventosBuscarArgs e)
        {
            return Task.Run(() =>
            {
                var urlApi = $"/api/Eventos?pageNumber=1" +
                    $"&evenTipo=1" +
                    $"&pageSize=75" +
                    $"&estado=1" +
                    $"&paiId={e.paiId}" +
                    $"&pueId={e.pueId}";


                if (!string.IsNullOrEmpty(e.evenNombre))
                    urlApi += $"&evenNombre={HttpUtility.UrlEncode(e.evenNombre)}";

                if (!string.IsNullOrEmpty(e.evenLugar))
                    urlApi += $"&evenLugar={HttpUtility.UrlEncode(e.evenLugar)}";

                if (!string.IsNullOrEmpty(e.fechaInicio))
                    urlApi += $"&fechaInicio={HttpUtility.UrlEncode(e.fechaInicio)}";

                if (!string.IsNullOrEmpty(e.fechaFin))
                    urlApi += $"&fechaFin={HttpUtility.UrlEncode(e.fechaFin)}";

                var response = this.client.GetAsync(urlApi);
                ValidateToken(response.Result);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);


                var jObject = JObject.Parse(response.Result.Content.ReadAsStringAsync().Result);
                return JsonConvert.DeserializeObject<List<Eventos>>(jObject["results"].ToString());

            });
        }

        /// <summary>
        /// Expects a bare JSON array, not the "results" wrapper that GetEventos reads.
        /// </summary>
        public Task<List<Eventos>> GetEventosByEmpresa(int empId)
        {
            return Task.Run(() =>
            {
                var response = this.client.GetAsync($"api/Eventos/api/Eventos/GetByEmpresa/{empId}");

                ValidateToken(response.Result);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                return JsonConvert.DeserializeObject<List<Eventos>>(response.Result.Content.ReadAsStringAsync().Result);
            });
        }

        /// <summary>
        /// Returns the signed-in user's events, looked up by the URL-encoded repUserName, so
        /// Constants.CurrentUser must be set. A blank body yields an empty list rather than null.
        /// </summary>
        public Task<List<Eventos>> GetMisEventos()
        {
            return Task.Run(() =>
            {
                var response = this.client.GetAsync("/api/representantes/GetMisEventos?userName=" + HttpUtility.UrlEncode(Constants.CurrentUser.repUserName));
                
                ValidateToken(response.Result);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                var json = response.Result.Content.ReadAsStringAsync().Result;

                if (string.IsNullOrWhiteSpace(json))
                    return new List<Eventos>();

                return JsonConvert.DeserializeObject<List<Eventos>>(json);
            });
        }

        /// <summary>
        /// Works the same way as GetMisEventos, but the user name goes in the path instead of the
        /// query.
        /// </summary>
        public Task<List<Eventos>> GetMisSeminarios()
        {
            return Task.Run(() =>
            {
                var response = this.client.GetAsync($"/api/Eventos/api/Eventos/GetMisSeminarios/{HttpUtility.UrlEncode(Constants.CurrentUser.repUserName)}");

                ValidateToken(response.Result);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                var json = response.Result.Content.ReadAsStringAsync().Result;

                if (string.IsNullOrWhiteSpace(json))
                    return new List<Eventos>();

                return JsonConvert.DeserializeObject<List<Eventos>>(json);
            });
        }

        /// <summary>
        /// Loads the country list. Any failure other than a 401 is logged and replaced by a fixed
        /// country-loading message.
        /// </summary>
        public Task<List<Pais>> GetPaises()
        {
            return Task.Run(() =>
            {
                try
                {

                    var response = this.client.GetAsync("/api/pais");

                    ValidateToken(response.Result);

                    if (!response.Result.IsSuccessStatusCode)
                        throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                    return JsonConvert.DeserializeObject<List<Pais>>(response.Result.Content.ReadAsStringAsync().Result);
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(TokenException)) throw e;
                    else
                    {
                        Console.Write(e.Message);
                        throw new Exception("Error cargando paises");
                    }
                }
            });
        }

        /// <summary>
        /// Loads the towns for one country id. There is no catch, so errors reach the caller with
        /// the response body, or as the exception thrown by .Result.
        /// </summary>
        public Task<List<Pueblo>> GetPueblosFromPais(int paiId)
        {
            return Task.Run(() =>
            {
                var response = this.client.GetAsync($"/api/pais/{paiId}/pueblos");

                ValidateToken(response.Result);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                return JsonConvert.DeserializeObject<List<Pueblo>>(response.Result.Content.ReadAsStringAsync().Result);
            });
        }

        /// <summary>
        /// Asks whether the current user attends an event. It returns true only when the reply
        /// parses and evenAsistira is true, and evenPonchado is not read. Failures other than a 401
        /// are logged and give false, so false also covers server and network errors.
        /// </summary>
        public Task<bool> ValidarAsistenciaEvento(int evenId)
        {
            return Task.Run(() =>
            {
                try
                {
                    var response = this.client.GetAsync($"/api/EventoParticipantes/ValidarAsistencia?repid={Constants.CurrentUser.repId}&evenid={evenId}");

                    ValidateToken(response.Result);

                    if (!response.Result.IsSuccessStatusCode)
                        throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                    var resp = JsonConvert.DeserializeObject<EventosValidarAsistencia>(response.Result.Content.ReadAsStringAsync().Result);

                    return resp != null && resp.evenAsistira;
                }
                catch(Exception e)
                {
                    if (e.GetType() == typeof(TokenException)) throw e;
                    else
                    {
                        Console.Write(e.Message);
                        return false;
                    }
                }
            });
        }

        /// <summary>
        /// Searches companies with page 1, 50 items, empEstado 1 and soloSuplidores 1 fixed, and
        /// appends a non-blank name URL-encoded. Like GetEventos, it reads the "results" array of a
        /// paged reply.
        /// </summary>
        public Task<List<Empresa>> GetEmpresas(string empNombre)
        {
            return Task.Run(() =>
            {
                var urlApi = "/api/Empresas?pageNumber=1&pageSize=50&empEstado=1&soloSuplidores=1";

                if (!string.IsNullOrWhiteSpace(empNombre))
                    urlApi += $"&empNombre={HttpUtility.UrlEncode(empNombre)}";

                var response = this.client.GetAsync(urlApi);

                ValidateToken(response.Result);

                if (!response.Result.IsSuccessStatusCode)
                    throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                var jObject = JObject.Parse(response.Result.Content.ReadAsStringAsync().Result);
                return JsonConvert.DeserializeObject<List<Empresa>>(jObject["results"].ToString());
            });
        }

        /// <summary>
        /// Only a 401 triggers this check: it sets the shared Constants.InvalidToken flag and
        /// throws TokenException, and every other status passes through. Callers run it before
        /// their own success test, so a 401 is never reported as a generic error.
        /// </summary>
        void ValidateToken(HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Constants.InvalidToken = true;
                throw new TokenException();
            }
        }

        /// <summary>
        /// Loads the site-wide settings into the static BaseViewModel.DatosGenerales. The reply is
        /// a JSON array and only its first element is used. An empty array, a 401 or any other
        /// failure is only written to the console and leaves the previous value in place.
        /// </summary>
        Task CargarGenerales()
        {
            return Task.Run(() =>
            {
                try
                {
                    var response = this.client.GetAsync("api/Generales");

                    ValidateToken(response.Result);

                    if (!response.Result.IsSuccessStatusCode)
                        throw new Exception(response.Result.Content.ReadAsStringAsync().Result);

                    BaseViewModel.DatosGenerales = JsonConvert.DeserializeObject<Generales>(JArray.Parse(response.Result.Content.ReadAsStringAsync().Result)[0].ToString());
                }
                catch(Exception e)
                {
                    Console.Write(e.Message);
                }
                

            });
        }
    }
}
