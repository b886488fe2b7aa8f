using System;
using System.Linq;
using System.Threading.Tasks;
using Belvara.configuration;
using Belvara.model;
using Belvara.model.Internal;
using Belvara.services;
using Belvara.utils;
using Xunit;

namespace Belvara.Tests
{
    public class RestServiceTests
    {
        public RestServiceTests()
        {
            TestApi.Restart();
            Constants.CurrentUser = null;
            Constants.InvalidToken = false;
        }

        [Fact]
        public async Task LogIn_GivesTheUserWithAToken_AndRefusesAWrongPassword()
        {
            var user = await new RestService().LogIn("demo", Functions.ToMd5("demo123"));

            Assert.Equal("María Fernández", user.repNombreCompleto);
            Assert.False(string.IsNullOrEmpty(user.Token));
            var e = await Assert.ThrowsAsync<Exception>(() => new RestService().LogIn("demo", Functions.ToMd5("otra")));
            Assert.Equal("Usuario o contraseña incorrectos", e.Message);
        }

        [Fact]
        public async Task RegistrarUsuario_LetsTheNewUserLogIn_AndRefusesATakenName()
        {
            var api = new RestService();
            await api.RegistrarUsuario(new Representantes { repUserName = "jperez", repNombre = "Juan", repApellidos = "Pérez", repUserPassword = "clave1" });

            var user = await api.LogIn("jperez", Functions.ToMd5("clave1"));
            Assert.Equal("Juan", user.repNombre);
            var e = await Assert.ThrowsAsync<Exception>(() => api.RegistrarUsuario(new Representantes { repUserName = "demo", repUserPassword = "x" }));
            Assert.Equal("El nombre de usuario ya existe", e.Message);
        }

        [Fact]
        public async Task ATokenTheServerDidNotIssue_EndsTheSession()
        {
            Constants.CurrentUser = new Representantes { repId = 1, repUserName = "demo", Token = "inventado" };

            await Assert.ThrowsAsync<TokenException>(() => new RestService().GetPaises());
            Assert.True(Constants.InvalidToken);
        }

        [Fact]
        public async Task GetEventos_FiltersByNameOrPlaceAndByDateRange()
        {
            var api = new RestService();
            await api.LogIn("demo", Functions.ToMd5("demo123"));

            var byPlace = await api.GetEventos(new EventosBuscarArgs { evenNombre = "JARAGUA" });
            var byDates = await api.GetEventos(new EventosBuscarArgs { EnableDates = true, StartDate = DateTime.Today.AddDays(2), EndDate = DateTime.Today.AddDays(10) });

            Assert.Equal(new[] { "Feria Dental Caribe" }, byPlace.Select(e => e.evenNombre));
            Assert.Equal(new[] { "Congreso de Implantes", "Jornada de Prevención" }, byDates.Select(e => e.evenNombre));
        }
    }
}
