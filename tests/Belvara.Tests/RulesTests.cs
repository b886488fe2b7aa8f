/*
 * Checks two rules of the model and utils directly, with no phone or API: how an event's time span
 * is shown, and which email addresses ValidateEmail accepts.
 */
using System.Globalization;
using Belvara.model;
using Belvara.utils;
using Xunit;

namespace Belvara.Tests
{
    public class RulesTests
    {
        [Fact]
        public void FechaFinDetalle_ShowsTheEndDateOnlyWhenTheEventEndsOnAnotherDay()
        {
            // With the invariant culture, times use AM/PM and month names are English, so the
            // expected strings do not depend on the machine's culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            var sameDay = new Eventos { evenFechaInicio = "2026-12-14T09:00:00", evenFechaFin = "2026-12-14T17:30:00" };
            var twoDays = new Eventos { evenFechaInicio = "2026-12-14T09:00:00", evenFechaFin = "2026-12-15T13:00:00" };

            Assert.Equal("9:00 AM - 5:30 PM", sameDay.FechaFinDetalle);
            // When the end falls on another day, the end date is placed before the end time.
            Assert.Equal("9:00 AM - 15 Dec 2026 - 1:00 PM", twoDays.FechaFinDetalle);
        }

        [Fact]
        public void ValidateEmail_AcceptsAnAddressAndRejectsTheRest()
        {
            Assert.True(Functions.ValidateEmail("ana.perez@correo.com"));
            // An address whose domain has no dot is rejected.
            Assert.False(Functions.ValidateEmail("ana.perez@correo"));
            Assert.False(Functions.ValidateEmail(" "));
        }
    }
}
