using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belvara.configuration;
using Belvara.model;
using Belvara.utils;
using Belvara.viewmodels;
using Newtonsoft.Json;

namespace Belvara.Tests
{
    /// <summary>
    /// A fresh replacement API and an empty Properties file for each test, on the stand-in phone.
    /// </summary>
    public abstract class PhoneTests
    {
        protected readonly string PropertiesFile = Path.Combine(Path.GetTempPath(), "belvara-" + Guid.NewGuid().ToString("N") + ".json");

        protected PhoneTests()
        {
            TestApi.Restart();
            Environment.SetEnvironmentVariable("BELVARA_DATA", PropertiesFile);
            Constants.CurrentUser = null;
            Constants.InvalidToken = false;
            BaseViewModel.DatosGenerales = null;
        }

        /// <summary>Touches the first numbered item whose line holds the text, typing what is given.</summary>
        protected static string Tap(Phone.Phone phone, string text, string typed = null)
        {
            var line = phone.Screen.Split('\n').First(l => l.StartsWith("[") && l.Contains(text));
            var number = line.Substring(1, line.IndexOf(']') - 1);
            return phone.Type(typed == null ? number : number + " " + typed);
        }

        /// <summary>Starts the app with the seeded user logged in, on Home.</summary>
        protected Phone.Phone StartLoggedIn()
        {
            SaveUser("demo123");
            return Phone.Phone.Start();
        }

        protected void SaveUser(string password)
        {
            var user = new Representantes { repId = 1, repUserName = "demo", repNombre = "María", repUserPassword = Functions.ToMd5(password) };
            File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(new Dictionary<string, object> { ["User"] = JsonConvert.SerializeObject(user) }));
        }
    }
}
