/*
 * Implements the service contract as a thin pass-through. Each method hands its arguments
 * unchanged to the matching static method on Sage50APIHelper and returns that method's
 * SageAPIResult as is. Because the helper is called statically, any state it keeps is shared by
 * every Service instance and every client the host serves, not held per instance. Validation,
 * connection handling and result building all happen inside the helper, so a change in behaviour
 * belongs there; this class only has to keep its signatures in step with both IService and the
 * helper.
 */
using Sage50Helper;
using System.Collections.Generic;

namespace Sage50API
{
    /// <summary>
    /// WCF creates instances of this class itself, through the ServiceHost built with
    /// typeof(Service).
    /// </summary>
    public class Service : IService
    {
        /// <summary>
        /// The credentials and install path go straight to the helper without being checked here.
        /// </summary>
        public SageAPIResult OpenConnection(string applicationInstallPath, string companyName, string sageLoginUserName, string sageLoginPassword)
        { return Sage50APIHelper.OpenConnection(applicationInstallPath, companyName, sageLoginUserName, sageLoginPassword); }

        public SageAPIResult CloseConnection()
        { return Sage50APIHelper.CloseConnection(); }
        public SageAPIResult GetCustomers(string key)
        { return Sage50APIHelper.GetCustomers(key); }
        public SageAPIResult GetSuppliers(string key)
        { return Sage50APIHelper.GetSuppliers(key); }
        public SageAPIResult GetTransactions(string key)
        { return Sage50APIHelper.GetTransactions(key); }

        /// <summary>
        /// The int deptNumber and int currency, and the extra terms parameter, must keep matching
        /// both IService and the helper's overload.
        /// </summary>
        public SageAPIResult PostSupplier(
            string key, bool isInsert, string accountRef, string name, string address1, string address2, string address3, string address4, string address5, string contactName, string telephone, string telephone2, string fax, string terms,
            int? deptNumber, string defTaxCode, string defNomCode, string vatRegNumber, int currency, string countryCode, double? creditLimit, int? termsAgreedFlag)
        {
            // Arguments are positional and many adjacent ones are strings, so swapping two address
            // or phone fields would still compile and silently post the wrong data.
            return Sage50APIHelper.PostSupplier
            (key, isInsert, accountRef, name, address1, address2, address3, address4, address5, contactName, telephone, telephone2, fax, terms, deptNumber, defTaxCode, defNomCode, vatRegNumber, currency, countryCode, creditLimit, termsAgreedFlag);
        }

        /// <summary>
        /// Unlike PostSupplier, deptNumber and currency are short here and there is no terms
        /// argument.
        /// </summary>
        public SageAPIResult PostCustomer(
            string key, bool isInsert, string accountRef, string name, string address1, string address2, string address3, string address4, string address5, string contactName, string telephone, string telephone2, string fax,
            short? deptNumber, string defTaxCode, string defNomCode, string vatRegNumber, short currency, string countryCode, double? creditLimit, int? termsAgreedFlag)
        {
            return Sage50APIHelper.PostCustomer
            (key, isInsert, accountRef, name, address1, address2, address3, address4, address5, contactName, telephone, telephone2, fax, deptNumber, defTaxCode, defNomCode, vatRegNumber, currency, countryCode, creditLimit, termsAgreedFlag);
        }

        /// <summary>
        /// The list references are passed on as received, with no copying or checks on their
        /// length.
        /// </summary>
        public SageAPIResult PostTransaction(string key, List<string> headerColumns, List<string> itemArray, SageConstants.TransactionCategory transactionCategory, bool logTransaction)
        { return Sage50APIHelper.PostTransaction(key, headerColumns, itemArray, transactionCategory, logTransaction); }
    }
}
