/*
 * Tests the service end to end against its executable, which a shared fixture starts in a fresh
 * temporary folder used as its working directory, and kills when the class's tests end. The
 * fixture reads the API key from that executable's own configuration, so tests send the key the
 * service expects. Each test opens a company folder named after itself and so starts on empty
 * ledgers. One test calls the helper directly in the test process.
 */
using Sage50Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace Sage50API.Tests
{
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// The random temp folder is both the service's working directory and the parent of every
        /// test's company folder.
        /// </summary>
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
            // Blocks until the service prints a line containing "started"; if its output ends
            // first, ReadLine returns null and the constructor throws.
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
        /// CallerMemberName names the company folder after the calling test, and users.txt allows
        /// only manager with password secret, so Open("wrong") fails the login.
        /// </summary>
        private SageAPIResult Open(string password = "secret", [CallerMemberName] string name = null)
        {
            Directory.CreateDirectory(Path.Combine(_fixture.Folder, name));
            File.WriteAllText(Path.Combine(_fixture.Folder, name, "users.txt"), "manager secret");
            return _service.OpenConnection(_fixture.Folder, name, "manager", password);
        }

        private SageAPIResult PostCustomer(bool isInsert, string accountRef, string name, string address1 = null)
        {
            // Only accountRef, name, address1 and a currency of 1 are given; the remaining
            // arguments are null.
            return _service.PostCustomer(_fixture.Key, isInsert, accountRef, name, address1, null, null, null, null, null, null, null, null, null, null, null, null, 1, null, null, null);
        }

        [Fact]
        public void OpenConnection_TakesAGoodLogin_RefusesAWrongPassword()
        {
            Assert.True(Open().Success);
            Assert.Equal("Wrong user name or password", Open("wrong").Message);
        }

        [Fact]
        public void HelperCall_MovesLastActivity()
        {
            // MinValue makes any time CloseConnection sets compare greater.
            Sage50APIHelper.LastActivity = DateTime.MinValue;
            Sage50APIHelper.CloseConnection();
            Assert.True(Sage50APIHelper.LastActivity > DateTime.MinValue);
        }

        [Fact]
        public void Customers_InsertedAndUpdated_ReadBack_ExistingAccountRefRefused()
        {
            Open();
            PostCustomer(true, "C1", "Acme");
            PostCustomer(true, "C2", "Bolt");
            // An update with a null name keeps Bolt and only sets address1.
            PostCustomer(false, "C2", null, "2 Low Rd");
            Assert.Equal("Account already exists: C1", PostCustomer(true, "C1", "Copy").Message);

            var customers = _service.GetCustomers(_fixture.Key).Records;
            // Records come back in insertion order, and the refused copy of C1 added nothing.
            Assert.Equal(new[] { "Acme", "Bolt" }, customers.Select(c => c["name"]));
            Assert.Equal("2 Low Rd", customers[1]["address1"]);
        }

        [Fact]
        public void Supplier_FaxAndTerms_ReadBackInTheirOwnFields()
        {
            Open();
            // Fax and terms are adjacent arguments; this checks that each lands in its own field.
            _service.PostSupplier(_fixture.Key, true, "S1", "Coal Co", null, null, null, null, null, null, null, null, "0161 496 0000", "30 days", null, null, null, null, 1, null, null, null);
            var supplier = _service.GetSuppliers(_fixture.Key).Records[0];
            Assert.Equal("0161 496 0000", supplier["fax"]);
            Assert.Equal("30 days", supplier["terms"]);
        }

        [Fact]
        public void DataOperation_WithAWrongKey_OrAfterCloseConnection_IsRefused()
        {
            Open();
            Assert.Equal("Wrong key", _service.GetCustomers("wrong").Message);
            _service.CloseConnection();
            Assert.Equal("No company is open", _service.GetCustomers(_fixture.Key).Message);
        }

        [Fact]
        public void Transactions_PostedWithLog_ReadBackWithCategory_UnknownAccountRefused()
        {
            Open();
            PostCustomer(true, "C1", "Acme");
            var header = new List<string> { "accountRef", "netAmount" };
            _service.PostTransaction(_fixture.Key, header, new List<string> { "C1,100.00", "C1,25.50" }, SageConstants.TransactionCategory.SalesInvoice, true);
            // PurchaseInvoice checks the supplier ledger, where C1 does not exist, so this batch
            // is refused and 9.99 is never stored.
            var refused = _service.PostTransaction(_fixture.Key, header, new List<string> { "C1,9.99" }, SageConstants.TransactionCategory.PurchaseInvoice, false);

            Assert.Equal("No such account: C1", refused.Message);
            var transactions = _service.GetTransactions(_fixture.Key).Records;
            Assert.Equal(new[] { "SalesInvoice 100.00", "SalesInvoice 25.50" }, transactions.Select(t => t["transactionCategory"] + " " + t["netAmount"]));
            // Read from the fixture folder because that is the started service's working
            // directory.
            var log = File.ReadAllText(Path.Combine(_fixture.Folder, "Transactions.log"));
            Assert.Contains("SalesInvoice, C1,100.00", log);
            Assert.Contains("SalesInvoice, C1,25.50", log);
        }
    }
}
