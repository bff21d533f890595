/*
 * Defines the WCF contract that Application hosts over net.tcp and Service implements. It has
 * eight operations: opening and closing a connection, reading customers, suppliers and
 * transactions by key, and posting a supplier, customer or transaction. Every operation returns a
 * SageAPIResult.
 */
using Sage50Helper;
using System.Collections.Generic;
using System.ServiceModel;

namespace Sage50API
{
    /// <summary>
    /// Only members marked OperationContract are exposed to clients, so a new method added without
    /// that attribute stays invisible over the wire.
    /// </summary>
    [ServiceContract]
    public interface IService
    {
        #region service operations

        [OperationContract]
        SageAPIResult OpenConnection(string applicationInstallPath, string companyName, string sageLoginUserName, string sageLoginPassword);

        [OperationContract]
        SageAPIResult CloseConnection();

        [OperationContract]
        SageAPIResult GetCustomers(string key);

        [OperationContract]
        SageAPIResult GetSuppliers(string key);

        [OperationContract]
        SageAPIResult GetTransactions(string key);

        /// <summary>
        /// Unlike PostCustomer, this takes a terms string, and deptNumber and currency are int
        /// rather than short, so the two posts are not interchangeable.
        /// </summary>
        [OperationContract]
        SageAPIResult PostSupplier(
            string key, bool isInsert, string accountRef, string name, string address1, string address2, string address3, string address4, string address5, string contactName, string telephone, string telephone2, string fax, string terms,
            int? deptNumber, string defTaxCode, string defNomCode, string vatRegNumber, int currency, string countryCode, double? creditLimit, int? termsAgreedFlag);

        [OperationContract]
        SageAPIResult PostCustomer(
            string key, bool isInsert, string accountRef, string name, string address1, string address2, string address3, string address4, string address5, string contactName, string telephone, string telephone2, string fax,
            short? deptNumber, string defTaxCode, string defNomCode, string vatRegNumber, short currency, string countryCode, double? creditLimit, int? termsAgreedFlag);

        /// <summary>
        /// The header columns and item array cross the wire as plain string lists, so their meaning
        /// depends on position and on transactionCategory.
        /// </summary>
        [OperationContract]
        SageAPIResult PostTransaction(string key, List<string> headerColumns, List<string> itemArray, SageConstants.TransactionCategory transactionCategory, bool logTransaction);

        #endregion
    }
}
