using System;
using System.IO;
using System.Linq;
using Belvara.configuration;
using Belvara.services;
using Belvara.viewmodels;
using Belvara.views;
using Plugin.LocalNotifications;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Belvara.Tests
{
    public class FeatureTests : PhoneTests
    {
        [Fact]
        public void LogIn_SavesTheUserAndOpensHome_OrAlertsWhatIsWrong()
        {
            var phone = Phone.Phone.Start();

            // The checks come in a fixed order: an empty user name is reported before an empty
            // password, and only when both are filled does the server judge them.
            Assert.Contains("El usuario no puede estar vacio!", Tap(phone, "(Iniciar sesión)"));
            Tap(phone, "Nombre de usuario:", "demo");
            Assert.Contains("La contraseña no puede estar vacia!", Tap(phone, "(Iniciar sesión)"));
            Tap(phone, "Contraseña:", "mala");
            Assert.Contains("Usuario o contraseña incorrectos", Tap(phone, "(Iniciar sesión)"));
            Tap(phone, "Contraseña:", "demo123");
            Tap(phone, "(Iniciar sesión)");

            Assert.IsType<Home>(phone.Top);
            Assert.Contains("Feria Dental Caribe", phone.Screen);
            // The logged-in user is kept as a JSON string under the "User" property, which is how
            // a later start finds the session.
            Assert.Contains("\"repUserName\":\"demo\"", (string)Application.Current.Properties["User"]);
        }

        [Fact]
        public void SignUp_OpensHomeWithAWelcome_OrShowsWhatIsWrong()
        {
            var phone = Phone.Phone.Start();
            Tap(phone, "(Registrarse)");

            Tap(phone, "Nombre de usuario:", "demo");
            // The name is validated before the passwords and the email, so each error appears only
            // once the fields before it are right.
            Assert.Contains("El nombre no puede estar vacio!", Tap(phone, "(Registrarse)"));
            Tap(phone, "Nombres:", "Ana");
            Tap(phone, "Apellidos:", "Ruiz");
            // The leading "] " ties the match to a line whose label begins with Contraseña, right
            // after the item number.
            Tap(phone, "] Contraseña:", "clave1");
            Tap(phone, "Confirmar contraseña:", "clave2");
            Assert.Contains("Las contraseñas no coinciden!", Tap(phone, "(Registrarse)"));
            Tap(phone, "Confirmar contraseña:", "clave1");
            Tap(phone, "Email:", "ana@malo");
            Assert.Contains("El email no es valido!", Tap(phone, "(Registrarse)"));
            Tap(phone, "Email:", "ana@ejemplo.info");
            // "demo" is the seeded user, so a registration that is otherwise valid is refused
            // until the user name is changed.
            Assert.Contains("El nombre de usuario ya existe", Tap(phone, "(Registrarse)"));
            Tap(phone, "Nombre de usuario:", "aruiz");

            Assert.Contains("Bienvenido a Belvara Ana", Tap(phone, "(Registrarse)"));
            Assert.IsType<Home>(phone.Top);
        }

        [Fact]
        public void ResetPassword_SendsTheInstructionsAndGoesBack_OrShowsWhatIsWrong()
        {
            var phone = Phone.Phone.Start();
            Tap(phone, "¿Olvidaste tu contraseña?");

            Assert.Contains("El email no debe de estar vacio!", Tap(phone, "(Recuperar contraseña)"));
            Tap(phone, "Email:", "maria@ejemplo");
            Assert.Contains("El email no es valido!", Tap(phone, "(Recuperar contraseña)"));
            Tap(phone, "Email:", "nadie@ejemplo.com");
            Assert.Contains("No existe un usuario con ese email", Tap(phone, "(Recuperar contraseña)"));
            Tap(phone, "Email:", "maria@ejemplo.com");

            Assert.Contains("Te enviamos un email con las instrucciones", Tap(phone, "(Recuperar contraseña)"));
            // A successful request returns to the login page instead of staying on the form.
            Assert.IsType<Login>(phone.Top);
        }

        [Fact]
        public void TabTodos_ListsTheEvents_AndAPullWithNoResultShowsTheEmptyView()
        {
            var phone = StartLoggedIn();

            Assert.Equal(6, phone.Screen.Split('\n').Count(l => l.Contains("] EVENTO |")));
            Tap(phone, "] Buscar");
            Tap(phone, "Nombre o lugar del evento:", "ningun evento");
            // A pull refresh on item 1 reruns the list with the typed text as the filter; when
            // nothing matches, the empty view replaces every event line.
            phone.Type("pull 1");

            Assert.Contains("No se han encontrado resultados!", phone.Screen);
            Assert.DoesNotContain("] EVENTO |", phone.Screen);
        }

        [Fact]
        public void TabCerca_ListsOnlyTheEventsOfTheNextFiveDays()
        {
            var phone = StartLoggedIn();

            var screen = Tap(phone, "(CERCA)");

            Assert.Contains("Congreso de Implantes", screen);
            Assert.DoesNotContain("Jornada de Prevención", screen);
            // Only three of the events fall in the window; Jornada de Prevención is among those
            // left out.
            Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("] EVENTO |")));
        }

        [Fact]
        public void TabSuplidores_ListsTheSuppliers_AndANameNarrowsThem()
        {
            var phone = StartLoggedIn();

            var screen = Tap(phone, "(SUPLIDORES)");
            Assert.Contains("Dental Caribe", screen);
            // Colegio de Odontólogos is not among the suppliers, so it must not appear in this
            // tab.
            Assert.DoesNotContain("Colegio de Odontólogos", screen);
            Tap(phone, "] Buscar");
            // The uppercase "ORTHO" still finds "Ortho Suministros", so the name filter ignores
            // case.
            Tap(phone, "Nombre del suplidor:", "ORTHO");
            screen = Tap(phone, "(Buscar)");

            Assert.Contains("Ortho Suministros", screen);
            Assert.DoesNotContain("Dental Caribe", screen);
        }

        [Fact]
        public void Buscar_FiltersByNameAndDateRange_AndRefusesAnEndBeforeTheStart()
        {
            var phone = StartLoggedIn();
            Tap(phone, "] Buscar");
            // The lowercase "santiago" matches only one event, which shows the text is also
            // checked against the place.
            Tap(phone, "Nombre o lugar del evento:", "santiago");
            var screen = Tap(phone, "(Buscar)");
            Assert.Contains("Congreso de Implantes", screen);
            Assert.Single(screen.Split('\n'), l => l.Contains("] EVENTO |"));

            Tap(phone, "] Buscar");
            Tap(phone, "Nombre o lugar del evento:", "");
            Tap(phone, "<no>");
            // Builds dates relative to today in the format the date items show, so the test does
            // not depend on the day it runs.
            string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
            // Both date items start at today; Tap takes the first, and once that one shows Day(2)
            // the next tap on today's date reaches the other item.
            Tap(phone, "<" + Day(0) + ">", Day(2));
            // An end date of tomorrow falls before the start two days out, so it is refused with
            // an alert.
            Assert.Contains("La fecha final no puede ser menor a la fecha de inicio!", Tap(phone, "<" + Day(0) + ">", Day(1)));
            // The item showing tomorrow's date is moved to ten days ahead before the search runs.
            Tap(phone, "<" + Day(1) + ">", Day(10));
            screen = Tap(phone, "(Buscar)");

            // Split(" | ")[1] takes the event name from each event line, so this checks both which
            // events fall in the range and their order.
            Assert.Equal(new[] { "Congreso de Implantes", "Jornada de Prevención" }, screen.Split('\n').Where(l => l.Contains("] EVENTO |")).Select(l => l.Split(" | ")[1]));
        }

        [Fact]
        public void EventDetail_MarksAndUnmarksAttendanceWithItsReminder_RefusesAFullEvent_AndOpensTheMap()
        {
            var phone = StartLoggedIn();
            Tap(phone, "Feria Dental Caribe");

            Tap(phone, "(SÍ)");
            var evento = ((EventosDetalleViewModel)phone.Top.BindingContext).Evento;
            // A new RestService asks the API directly, so the check does not rely on what the page
            // shows.
            Assert.True(new RestService().ValidarAsistenciaEvento(1).Result);
            // The reminder is stored under the event's id 1 and is due 45 minutes before the event
            // starts.
            Assert.Equal(evento.FechaInicioObj.AddMinutes(-45), CrossLocalNotifications.Current.Scheduled[1].NotifyTime);
            Assert.Contains("Esta seguro que no desea asistir a este evento?", Tap(phone, "(No)"));
            // "No" first asks for confirmation, and attendance and its reminder are removed only
            // after the "Si" answer.
            phone.Type("Si");
            Assert.False(new RestService().ValidarAsistenciaEvento(1).Result);
            Assert.False(CrossLocalNotifications.Current.Scheduled.ContainsKey(1));
            Tap(phone, "Mapa");
            // The map opens as a geo: URI that holds the coordinates twice, once as the point and
            // once with the place name as the query.
            Assert.Equal("geo:18.4590,-69.9031?q=18.4590,-69.9031 (Hotel Jaragua)", Phone.Phone.OpenedUris.Last().OriginalString);

            phone.Type("back");
            Tap(phone, "Cena de Ortodoncia");
            // Cena de Ortodoncia has no places left, so a "SÍ" on it brings an alert.
            Assert.Contains("El evento no tiene cupo disponible", Tap(phone, "(SÍ)"));
        }

        [Fact]
        public void CompanyDetail_ShowsItsEvents_OpensItsWebsite_AndAnEvent()
        {
            var phone = StartLoggedIn();
            Tap(phone, "(SUPLIDORES)");
            var screen = Tap(phone, "Dental Caribe");
            Assert.Contains("Laura Gómez", screen);
            Assert.Contains("Congreso de Implantes", screen);

            // The website opens on an in-app browser page whose text starts with "WEB:" and the
            // full http address.
            Assert.Contains("WEB: http://www.dentalcaribe.example", Tap(phone, "www.dentalcaribe.example"));
            Assert.IsType<BrowserPage>(phone.Top);
            phone.Type("back");
            Tap(phone, "Congreso de Implantes");

            Assert.Equal("Congreso de Implantes", ((EventosDetalleViewModel)phone.Top.BindingContext).Evento.evenNombre);
        }

        [Fact]
        public void MiPlanAndMisSeminarios_ListTheUsersOwn_AndNoOnASeminarRemovesIt()
        {
            var phone = StartLoggedIn();
            Tap(phone, "Feria Dental Caribe");
            Tap(phone, "(SÍ)");
            phone.Type("back");
            phone.Type("menu");
            var screen = Tap(phone, "Mi Plan");
            // After "SÍ" on the event, Mi Plan lists it but no seminar.
            Assert.Contains("] EVENTO | Feria Dental Caribe", screen);
            Assert.DoesNotContain("Seminario", screen);

            phone.Type("back");
            phone.Type("menu");
            Tap(phone, "Mis Seminarios");
            Tap(phone, "Seminario de Endodoncia");
            Tap(phone, "(No)");
            // Once "Si" confirms, the page stays on MisEventos and shows the empty view, so that
            // seminar was the only one listed.
            screen = phone.Type("Si");

            Assert.IsType<MisEventos>(phone.Top);
            Assert.Contains("No se han encontrado resultados!", screen);
        }

        [Fact]
        public void CheckIn_MarksTheEventOfToday_AndRefusesOtherCodes()
        {
            var phone = StartLoggedIn();

            Tap(phone, "] Check in");
            // A code that is not the id of an event held today is refused. After each refusal the
            // test goes back and opens the scanner again.
            Assert.Contains("No se encontro el evento para esta fecha", phone.Type("scan abc"));
            phone.Type("back");
            Tap(phone, "] Check in");
            // Event 3 exists but is not held today, so it gets the same refusal as a code that is
            // not a number.
            Assert.Contains("No se encontro el evento para esta fecha", phone.Type("scan 3"));
            phone.Type("back");
            Tap(phone, "] Check in");
            Assert.IsType<ZXingScannerPage>(phone.Top);

            Assert.Contains("Asistencia marcada correctamente", phone.Type("scan 1"));
            // Event 1 is held today, so its check-in succeeds and the app returns to Home.
            Assert.IsType<Home>(phone.Top);
        }

        [Fact]
        public void Cuenta_ShowsTheUsersData_SavesAChange_OrShowsWhatIsWrong()
        {
            var phone = StartLoggedIn();
            phone.Type("menu");
            var screen = Tap(phone, "Cuenta");
            Assert.Contains("<República Dominicana>", screen);
            Assert.Contains("<Santiago>", screen);

            Tap(phone, "Introduzca su nombre:", "");
            Assert.Contains("El nombre no puede estar vacio", Tap(phone, "(Guardar cambios)"));
            Tap(phone, "Introduzca su nombre:", "Marisol");
            Tap(phone, "Introduzca su código postal:", "");
            Assert.Contains("Debes indicar el codigo postar", Tap(phone, "(Guardar cambios)"));
            Tap(phone, "Introduzca su código postal:", "10211");
            Tap(phone, "Introduzca su contraseña:", "nueva1");
            // A new password without its confirmation is refused before the two are compared.
            Assert.Contains("Debes de confirmar la contraseña", Tap(phone, "(Guardar cambios)"));
            Tap(phone, "Confirme su contraseña:", "nueva2");
            Assert.Contains("Las contraseñas no coinciden", Tap(phone, "(Guardar cambios)"));
            Tap(phone, "Confirme su contraseña:", "nueva1");
            Tap(phone, "<República Dominicana>", "2");
            // Changing the country leaves the city picker empty, shown as "<>", so a city has to
            // be picked again.
            Tap(phone, "<>", "1");

            Assert.Contains("Datos actualizados correctamente", Tap(phone, "(Guardar cambios)"));
            Assert.Equal("Marisol", Constants.CurrentUser.repNombre);
            // Logging in with the MD5 of the new password succeeds only if the password change was
            // saved as well.
            var saved = new RestService().LogIn("demo", Belvara.utils.Functions.ToMd5("nueva1")).Result;
            Assert.Equal(("Marisol", "10211", 2, 3), (saved.repNombre, saved.RepZipCode, saved.paiId, saved.pueId));
        }

        [Fact]
        public void MyQR_HoldsTheUsersId()
        {
            var phone = StartLoggedIn();
            phone.Type("menu");
            Tap(phone, "Cuenta");

            Tap(phone, "Visualizar código");

            var matrix = ((MyQR)phone.Top).FindByName<ZXingBarcodeImageView>("BarCodeView").Matrix;
            // The QR matrix becomes one grey byte per module, row by row: dark is 0 and light is
            // 255. For example, with width 21 the module at x 3, y 2 goes to byte 2 * 21 + 3 = 45.
            var pixels = new byte[matrix.Width * matrix.Height];
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            var read = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(pixels, matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.Gray8));
            // The code holds the seeded user's repId, 1.
            Assert.Equal("1", read.Text);
        }

        [Fact]
        public void MenuLinks_OpenTheGeneralesLinks_AndTheAboutPageWithoutLink3()
        {
            var phone = StartLoggedIn();

            phone.Type("menu");
            Assert.Contains("WEB: http://app.eventportal.example/ofertas", Tap(phone, "Ofertas"));
            phone.Type("back");
            phone.Type("menu");
            Assert.Contains("WEB: http://app.eventportal.example/quienes-somos", Tap(phone, "Quienes somos"));
            phone.Type("back");
            phone.Type("menu");
            Assert.Contains("WEB: http://app.eventportal.example/acerca", Tap(phone, "Acerca de esta App"));
            phone.Type("back");
            // With link3 emptied, "Acerca de esta App" opens the AboutPage instead of the browser.
            BaseViewModel.DatosGenerales.link3 = "";
            phone.Type("menu");
            Tap(phone, "Acerca de esta App");

            Assert.IsType<AboutPage>(phone.Top);
        }

        [Fact]
        public void CerrarSesion_GoesToLogin_AndForgetsTheSavedUser()
        {
            var phone = StartLoggedIn();
            phone.Type("menu");

            Tap(phone, "Cerrar sesión");
            // The properties file is read only after Sleep, and the saved user must be gone from
            // it by then.
            phone.Sleep();

            Assert.IsType<Login>(phone.Top);
            Assert.DoesNotContain("User", File.ReadAllText(PropertiesFile));
        }

        [Fact]
        public void AnExpiredSession_GoesToLoginWithItsAlert()
        {
            var phone = StartLoggedIn();
            // Restarting the API drops the token it gave this session, so the next call the app
            // makes is refused.
            TestApi.Restart();

            phone.Type("menu");
            var screen = Tap(phone, "Mi Plan");

            Assert.IsType<Login>(phone.Top);
            // The refused token sends the app to Login, and the expired session alert appears on
            // that screen.
            Assert.Contains("La sesión expiró", screen);
        }

        [Fact]
        public void Preference_PutsGetsAndRemovesThroughTheApplicationProperties()
        {
            var phone = Phone.Phone.Start();

            Preference.Put("correo", "maria@ejemplo.com").Wait();
            // The file is checked only after Sleep, by which time the value must be written to it.
            phone.Sleep();
            Assert.Equal("maria@ejemplo.com", Preference.Get<string>("correo"));
            Assert.Contains("maria@ejemplo.com", File.ReadAllText(PropertiesFile));
            Assert.True(Preference.Remove("correo"));
            // Remove reports true only when the key was there, so a second removal of the same key
            // returns false.
            Assert.False(Preference.Remove("correo"));
            Assert.Null(Preference.Get<string>("correo"));
        }
    }
}
