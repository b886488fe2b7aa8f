using System;
using System.Collections.Generic;
using System.IO;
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

        protected void SaveUser(string password)
        {
            var user = new Representantes { repId = 1, repUserName = "demo", repNombre = "María", repUserPassword = Functions.ToMd5(password) };
            File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(new Dictionary<string, object> { ["User"] = JsonConvert.SerializeObject(user) }));
        }
    }
}
