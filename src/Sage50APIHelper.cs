using Sage50StandIn;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace Sage50Helper
{
    /// <summary>
    /// Holds the one open company for every client. A failure comes back as a result with Success
    /// false and the reason in Message, never as a fault.
    /// </summary>
    public static class Sage50APIHelper
    {
        public static DateTime LastActivity;

        private static readonly object _lock = new object();
        private static Company _company;

        /// <summary>
        /// Named and ordered as PostSupplier's parameters.
        /// </summary>
        private static readonly string[] _accountFields =
        {
            "accountRef", "name", "address1", "address2", "address3", "address4", "address5", "contactName", "telephone", "telephone2", "fax", "terms",
            "deptNumber", "defTaxCode", "defNomCode", "vatRegNumber", "currency", "countryCode", "creditLimit", "termsAgreedFlag"
        };

        public static SageAPIResult OpenConnection(string applicationInstallPath, string companyName, string sageLoginUserName, string sageLoginPassword)
        {
            LastActivity = DateTime.Now;
            try
            {
                _company = new Company(Path.Combine(applicationInstallPath, companyName), sageLoginUserName, sageLoginPassword);
                return new SageAPIResult { Success = true };
            }
            catch (Exception e)
            {
                return Fail(e.Message);
            }
        }

        public static SageAPIResult CloseConnection()
        {
            LastActivity = DateTime.Now;
            _company = null;
            return new SageAPIResult { Success = true };
        }

        public static SageAPIResult GetCustomers(string key)
        { return Run(key, () => _company.Read("customers")); }
        public static SageAPIResult GetSuppliers(string key)
        { return Run(key, () => _company.Read("suppliers")); }
        public static SageAPIResult GetTransactions(string key)
        { return Run(key, () => throw new NotImplementedException()); }

        public static SageAPIResult PostSupplier(
            string key, bool isInsert, string accountRef, string name, string address1, string address2, string address3, string address4, string address5, string contactName, string telephone, string telephone2, string fax, string terms,
            int? deptNumber, string defTaxCode, string defNomCode, string vatRegNumber, int currency, string countryCode, double? creditLimit, int? termsAgreedFlag)
        {
            return PostAccount
            (key, "suppliers", isInsert, accountRef, name, address1, address2, address3, address4, address5, contactName, telephone, telephone2, fax, terms, deptNumber, defTaxCode, defNomCode, vatRegNumber, currency, countryCode, creditLimit, termsAgreedFlag);
        }

        public static SageAPIResult PostCustomer(
            string key, bool isInsert, string accountRef, string name, string address1, string address2, string address3, string address4, string address5, string contactName, string telephone, string telephone2, string fax,
            short? deptNumber, string defTaxCode, string defNomCode, string vatRegNumber, short currency, string countryCode, double? creditLimit, int? termsAgreedFlag)
        {
            return PostAccount
            (key, "customers", isInsert, accountRef, name, address1, address2, address3, address4, address5, contactName, telephone, telephone2, fax, null, deptNumber, defTaxCode, defNomCode, vatRegNumber, currency, countryCode, creditLimit, termsAgreedFlag);
        }

        public static SageAPIResult PostTransaction(string key, List<string> headerColumns, List<string> itemArray, SageConstants.TransactionCategory transactionCategory, bool logTransaction)
        { return Run(key, () => throw new NotImplementedException()); }

        /// <summary>
        /// Adds (isInsert) or updates the ledger's account whose accountRef is values[0]. The values
        /// follow _accountFields; a null leaves its field as it was.
        /// </summary>
        private static SageAPIResult PostAccount(string key, string ledger, bool isInsert, params object[] values)
        {
            return Run(key, () =>
            {
                var accounts = _company.Read(ledger);
                var account = accounts.Find(a => a["accountRef"] == (string)values[0]);
                if (isInsert == (account != null))
                    throw new Exception((isInsert ? "Account already exists: " : "No such account: ") + values[0]);
                if (isInsert)
                    accounts.Add(account = new Dictionary<string, string> { { "accountRef", (string)values[0] } });
                for (int i = 0; i < values.Length; i++)
                    if (values[i] != null)
                        account[_accountFields[i]] = Convert.ToString(values[i], CultureInfo.InvariantCulture);
                _company.Write(ledger, accounts);
                return null;
            });
        }

        /// <summary>
        /// Refuses a wrong key, then a call with no open company; else runs one operation at a time.
        /// </summary>
        private static SageAPIResult Run(string key, Func<List<Dictionary<string, string>>> operation)
        {
            if (key != ConfigurationManager.AppSettings["ApiKey"])
                return Fail("Wrong key");
            LastActivity = DateTime.Now;
            lock (_lock)
            {
                if (_company == null)
                    return Fail("No company is open");
                try
                {
                    return new SageAPIResult { Success = true, Records = operation() };
                }
                catch (Exception e)
                {
                    return Fail(e.Message);
                }
            }
        }

        private static SageAPIResult Fail(string message)
        {
            return new SageAPIResult { Success = false, Message = message };
        }
    }
}
