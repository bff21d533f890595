using Sage50API;
using Sage50Helper;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace Sage50API.Tests
{
    /// <summary>
    /// Starts the built service once, in a temporary working folder, as its own process.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly string Key;
        private readonly Process _process;

        public ServiceFixture()
        {
            Directory.CreateDirectory(Folder);
            var exe = typeof(Application).Assembly.Location;
            Key = ConfigurationManager.OpenExeConfiguration(exe).AppSettings.Settings["ApiKey"].Value;
            var mono = Type.GetType("Mono.Runtime") != null;
            _process = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "")
            { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            while (!_process.StandardOutput.ReadLine().Contains("started")) { }
        }

        public void Dispose()
        {
            _process.Kill();
            Directory.Delete(Folder, true);
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _fixture;
        private readonly IService _service = Application.GetService();

        public ServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Lays out a company named after the test, with the login "manager secret", and opens it.
        /// </summary>
        private void OpenCompany([CallerMemberName] string name = null)
        {
            Directory.CreateDirectory(Path.Combine(_fixture.Folder, name));
            File.WriteAllText(Path.Combine(_fixture.Folder, name, "users.txt"), "manager secret\n");
            Assert.True(_service.OpenConnection(_fixture.Folder, name, "manager", "secret").Success);
        }

        [Fact]
        public void OpenConnection_TakesAGoodLogin_RefusesAWrongPassword()
        {
            OpenCompany();
            var result = _service.OpenConnection(_fixture.Folder, nameof(OpenConnection_TakesAGoodLogin_RefusesAWrongPassword), "manager", "wrong");
            Assert.False(result.Success);
            Assert.Contains("password", result.Message);
        }

        [Fact]
        public void DataOperation_AfterCloseConnection_IsRefused()
        {
            OpenCompany();
            Assert.True(_service.CloseConnection().Success);
            var result = _service.GetCustomers(_fixture.Key);
            Assert.False(result.Success);
            Assert.Equal("No company is open", result.Message);
        }

        [Fact]
        public void HelperCall_MovesLastActivity()
        {
            Sage50APIHelper.LastActivity = DateTime.MinValue;
            Sage50APIHelper.CloseConnection();
            Assert.True(Sage50APIHelper.LastActivity > DateTime.Now.AddMinutes(-1));
        }
    }
}
