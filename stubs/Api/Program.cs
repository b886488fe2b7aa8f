// Replacement of the app's REST API server (which can't be reached here): the routes RestService
// calls, doing the work on data kept in memory, seeded from data.json. Restarting it forgets its
// tokens, as an expired session would.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Belvara.Api
{
    public static class ApiServer
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var app = Build(builder);
            app.Run();
        }

        /// <summary>Builds the server on the given builder; tests start it on a loopback port of their own.</summary>
        public static WebApplication Build(WebApplicationBuilder builder)
        {
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var paises = data["paises"].AsArray();
            var pueblos = data["pueblos"].AsArray();
            var empresas = data["empresas"].AsArray();
            var eventos = data["eventos"].AsArray();
            var participantes = data["participantes"].AsArray();
            var representantes = data["representantes"].AsArray();
            var tokens = new ConcurrentDictionary<string, int>();
            var today = DateTime.Today;
            foreach (var e in eventos)
            {
                var start = today.AddDays((int)e["dia"]) + TimeSpan.Parse((string)e["hora"]);
                e["evenFechaInicio"] = start.ToString("yyyy-MM-ddTHH:mm:ss");
                e["evenFechaFin"] = start.AddHours((int)e["horas"]).ToString("yyyy-MM-ddTHH:mm:ss");
                e["pais"] = paises.First(p => (int)p["paiId"] == (int)e["paiId"]).DeepClone();
                e["pueblo"] = Pueblo(pueblos.First(p => (int)p["pueId"] == (int)e["pueId"]));
            }

            JsonNode Pueblo(JsonNode p) => new JsonObject
            {
                ["pueId"] = (int)p["pueId"],
                ["pais"] = paises.First(x => (int)x["paiId"] == (int)p["paiId"]).DeepClone(),
                ["pueNombre"] = (string)p["pueNombre"]
            };
            JsonNode Evento(int evenId) => eventos.FirstOrDefault(e => (int)e["evenId"] == evenId);
            JsonNode Participante(int evenId, int repId) => participantes.FirstOrDefault(p => (int)p["evenId"] == evenId && (int)p["repId"] == repId);
            JsonNode Representante(string userName) => representantes.FirstOrDefault(r => (string)r["repUserName"] == userName);
            bool Has(JsonNode node, string field, string text) => ((string)node[field] ?? "").Contains(text, StringComparison.OrdinalIgnoreCase);
            JsonArray Array(System.Collections.Generic.IEnumerable<JsonNode> nodes) => new JsonArray(nodes.Select(n => n.DeepClone()).ToArray());
            IResult Error(string message) => Results.Text(message, "text/plain; charset=utf-8", statusCode: StatusCodes.Status400BadRequest);
            JsonArray EventosDe(string userName, int tipo)
            {
                var rep = Representante(userName);
                return Array(eventos.Where(e => rep != null && (int)e["evenTipo"] == tipo && Participante((int)e["evenId"], (int)rep["repId"]) != null));
            }

            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value.ToLowerInvariant();
                var auth = context.Request.Headers.Authorization.ToString();
                if (path != "/api/representantes/login" && path != "/api/representantes/registrousuariomovil" && path != "/api/representantes/recuperarcontrasena"
                    && !(auth.StartsWith("Bearer ") && tokens.ContainsKey(auth.Substring(7))))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                await next();
            });

            app.MapPost("/api/representantes/login", ([FromBody] JsonObject login) =>
            {
                var rep = Representante((string)login["userName"]);
                if (rep == null || (string)rep["repUserPassword"] != (string)login["userPassword"])
                    return Results.BadRequest();
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = (int)rep["repId"];
                return Results.Ok(new JsonObject { ["representante"] = rep.DeepClone(), ["token"] = token });
            });

            app.MapPost("/api/representantes/RegistroUsuarioMovil", ([FromBody] JsonObject rep) =>
            {
                lock (representantes)
                {
                    if (string.IsNullOrWhiteSpace((string)rep["repUserName"]) || Representante((string)rep["repUserName"]) != null)
                        return Error("El nombre de usuario ya existe");
                    rep.Remove("Token");
                    rep["repId"] = representantes.Max(r => (int)r["repId"]) + 1;
                    representantes.Add(rep);
                    return Results.Ok();
                }
            });

            app.MapPost("/api/representantes/RecuperarContrasena", (string email) =>
                representantes.Any(r => string.Equals((string)r["repEmail"], email, StringComparison.OrdinalIgnoreCase))
                    ? Results.Ok() : Error("No existe un usuario con ese email"));

            app.MapPut("/api/representantes/{repId:int}", (int repId, [FromBody] JsonObject rep) =>
            {
                var index = representantes.ToList().FindIndex(r => (int)r["repId"] == repId);
                if (index < 0)
                    return Error("No existe el representante");
                rep.Remove("Token");
                rep["repId"] = repId;
                representantes[index] = rep;
                return Results.Ok();
            });

            app.MapGet("/api/Generales", () => new JsonArray(data["generales"].DeepClone()));

            app.MapGet("/api/Eventos", (int evenTipo, int pageNumber, int pageSize, int paiId, int pueId, string evenNombre, string evenLugar, DateTime? fechaInicio, DateTime? fechaFin) =>
            {
                var found = eventos.Where(e => (int)e["evenTipo"] == evenTipo
                    && (paiId == -1 || (int)e["paiId"] == paiId)
                    && (pueId == -1 || (int)e["pueId"] == pueId)
                    && (evenNombre == null || Has(e, "evenNombre", evenNombre) || Has(e, "evenLugar", evenNombre))
                    && (evenLugar == null || Has(e, "evenLugar", evenLugar))
                    && (fechaInicio == null || DateTime.Parse((string)e["evenFechaInicio"]).Date >= fechaInicio)
                    && (fechaFin == null || DateTime.Parse((string)e["evenFechaInicio"]).Date <= fechaFin));
                return new JsonObject { ["results"] = Array(found.OrderBy(e => (string)e["evenFechaInicio"]).Skip((pageNumber - 1) * pageSize).Take(pageSize)) };
            });

            app.MapGet("/api/Eventos/api/Eventos/GetByEmpresa/{empId:int}", (int empId) => Array(eventos.Where(e => (int)e["empId"] == empId)));

            app.MapGet("/api/representantes/GetMisEventos", (string userName) => EventosDe(userName, 1));

            app.MapGet("/api/Eventos/api/Eventos/GetMisSeminarios/{userName}", (string userName) => EventosDe(userName, 2));

            app.MapGet("/api/pais", () => paises);

            app.MapGet("/api/pais/{paiId:int}/pueblos", (int paiId) => new JsonArray(pueblos.Where(p => (int)p["paiId"] == paiId).Select(Pueblo).ToArray()));

            app.MapGet("/api/EventoParticipantes/ValidarAsistencia", (int repid, int evenid) =>
            {
                var p = Participante(evenid, repid);
                return p == null ? Results.NoContent() : Results.Ok(p.DeepClone());
            });

            app.MapPost("/api/EventoParticipantes", ([FromBody] JsonObject pon) =>
            {
                lock (participantes)
                {
                    var evento = Evento((int)pon["evenId"]);
                    if (evento == null)
                        return Error("No se encontro el evento");
                    var p = Participante((int)pon["evenId"], (int)pon["repId"]);
                    if (p == null && participantes.Count(x => (int)x["evenId"] == (int)evento["evenId"]) >= (int)evento["evenCupo"] + (int)evento["evenCupoExtra"])
                        return Error("El evento no tiene cupo disponible");
                    if (p == null)
                        participantes.Add(new JsonObject { ["evenId"] = (int)pon["evenId"], ["repId"] = (int)pon["repId"], ["evenAsistira"] = true, ["evenPonchado"] = false });
                    return Results.Ok();
                }
            });

            app.MapPut("/api/EventoParticipantes", ([FromBody] JsonObject pon) =>
            {
                lock (participantes)
                {
                    var evento = Evento((int)pon["evenId"]);
                    if (evento == null || DateTime.Parse((string)evento["evenFechaInicio"]).Date > DateTime.Today || DateTime.Parse((string)evento["evenFechaFin"]).Date < DateTime.Today)
                        return Error("No se encontro el evento para esta fecha");
                    var p = Participante((int)pon["evenId"], (int)pon["repId"]);
                    if (p == null)
                        participantes.Add(p = new JsonObject { ["evenId"] = (int)pon["evenId"], ["repId"] = (int)pon["repId"], ["evenAsistira"] = true });
                    p["evenPonchado"] = true;
                    return Results.Ok();
                }
            });

            app.MapDelete("/api/EventoParticipantes", ([FromBody] JsonObject pon) =>
            {
                lock (participantes)
                {
                    var p = Participante((int)pon["evenId"], (int)pon["repId"]);
                    if (p != null)
                        participantes.Remove(p);
                    return Results.Ok();
                }
            });

            app.MapGet("/api/Empresas", (int pageNumber, int pageSize, int empEstado, int soloSuplidores, string empNombre) =>
            {
                var found = empresas.Where(e => (int)e["empEstado"] == empEstado
                    && (soloSuplidores == 0 || (bool)e["esSuplidor"])
                    && (empNombre == null || Has(e, "empNombre", empNombre)));
                return new JsonObject { ["results"] = Array(found.Skip((pageNumber - 1) * pageSize).Take(pageSize)) };
            });

            return app;
        }
    }
}
