/*
 * Keeps one static company connection shared by all callers, reads and writes its customer,
 * supplier and transaction ledgers, and returns every failure as a SageAPIResult with Success
 * false and the exception's message. OpenConnection sets the shared company and CloseConnection
 * drops it; neither checks the API key. Each data call goes through Run, which checks the key,
 * then that a company is open, then runs the operation. Posts read a whole ledger, change it in
 * memory and write it back, so a post refused before its Write leaves the ledger as it was.
 */
using Sage50StandIn;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Sage50Helper
{
    /// <summary>
    /// Holds the one open company for every client. A failure is a result giving the reason, never a
    /// fault.
    /// </summary>
    public static class Sage50APIHelper
    {
        /// <summary>
        /// Set to the current time by OpenConnection, CloseConnection and each data call that
        /// passes the key check; a call with a wrong key leaves it unchanged.
        /// </summary>
        public static DateTime LastActivity;

        /// <summary>
        /// Null until OpenConnection succeeds and again after CloseConnection, which Run reports as
        /// "No company is open".
        /// </summary>
        private static Company _company;

        /// <summary>
        /// An account's fields: PostSupplier's parameters after key and isInsert.
        /// </summary>
        private static readonly string[] _accountFields = typeof(Sage50APIHelper).GetMethod("PostSupplier").GetParameters().Skip(2).Select(p => p.Name).ToArray();

        public static SageAPIResult OpenConnection(string applicationInstallPath, string companyName, string sageLoginUserName, string sageLoginPassword)
        {
            LastActivity = DateTime.Now;
            // If the Company constructor throws, the assignment never runs, so a company opened
            // earlier stays open.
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
        { return Run(key, () => _company.Read("transactions")); }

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
            // Customers have no terms, so null fills that slot; this keeps later values at the
            // same positions as a supplier's, and a null is never stored.
            return PostAccount
            (key, "customers", isInsert, accountRef, name, address1, address2, address3, address4, address5, contactName, telephone, telephone2, fax, null, deptNumber, defTaxCode, defNomCode, vatRegNumber, currency, countryCode, creditLimit, termsAgreedFlag);
        }

        public static SageAPIResult PostTransaction(string key, List<string> headerColumns, List<string> itemArray, SageConstants.TransactionCategory transactionCategory, bool logTransaction)
        {
            return Run(key, () =>
            {
                // The category name picks the ledger that accounts are checked against:
                // SalesInvoice and SalesCredit use customers, PurchaseInvoice and PurchaseCredit
                // use suppliers.
                var accounts = _company.Read(transactionCategory.ToString().StartsWith("Sales") ? "customers" : "suppliers");
                var transactions = _company.Read("transactions");
                foreach (var item in itemArray)
                {
                    // Values pair with headerColumns by position, e.g. header accountRef,netAmount
                    // and item "C1,100.00" give accountRef C1 and netAmount 100.00; extra values
                    // are dropped, and too few throw and fail the call.
                    var values = item.Split(',');
                    var transaction = new Dictionary<string, string> { { "transactionCategory", transactionCategory.ToString() } };
                    for (int i = 0; i < headerColumns.Count; i++)
                        transaction[headerColumns[i]] = values[i];
                    if (!accounts.Exists(a => a["accountRef"] == transaction["accountRef"]))
                        throw new Exception("No such account: " + transaction["accountRef"]);
                    // Only the in-memory list grows here and nothing is written until every item
                    // passes the account check, so one unknown account rejects the whole batch.
                    transactions.Add(transaction);
                }
                _company.Write("transactions", transactions);
                // The log is written only after the ledger write, to a relative path resolved
                // against the process's working directory.
                if (logTransaction)
                    File.AppendAllLines("Transactions.log", itemArray.Select(item => DateTime.Now + ", " + transactionCategory + ", " + item));
                return null;
            });
        }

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
                // True when inserting a ref already present or updating one that is absent; both
                // refuse before anything changes.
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
        /// Refuses a wrong key, then a call with no open company; else runs the operation.
        /// </summary>
        private static SageAPIResult Run(string key, Func<List<Dictionary<string, string>>> operation)
        {
            // The key is checked before the company and before LastActivity moves, so a wrong key
            // gets "Wrong key" even when no company is open.
            if (key != ConfigurationManager.AppSettings["ApiKey"])
                return Fail("Wrong key");
            LastActivity = DateTime.Now;
            if (_company == null)
                return Fail("No company is open");
            try
            {
                // Any exception from the operation, including from Read or Write, becomes a
                // failure carrying its message.
                return new SageAPIResult { Success = true, Records = operation() };
            }
            catch (Exception e)
            {
                return Fail(e.Message);
            }
        }

        private static SageAPIResult Fail(string message)
        {
            return new SageAPIResult { Success = false, Message = message };
        }
    }
}
