/*
 * Transaction categories; names starting with Sales post against customers, others against
 * suppliers.
 */
namespace Sage50Helper
{
    public static class SageConstants
    {
        public enum TransactionCategory
        {
            SalesInvoice,
            SalesCredit,
            PurchaseInvoice,
            PurchaseCredit
        }
    }
}
