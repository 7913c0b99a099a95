/*
 * Refit contract for payment transactions. Two calls post a TransactionData and return
 * SaveTransactionData: one on the balance route and one on the avsValidation route. A third call
 * posts a setup request.
 */
using Orders.Api.Data;
using Refit;
using System.Threading.Tasks;

namespace Orders.Api
{
    public interface ITransactionApi
    {
        [Post("/transactions/balance")]
        Task<SaveTransactionData> CreateGiftCardTransaction(
            [Body] TransactionData transaction
        );


        [Post("/transactions/avsValidation")]
        Task<SaveTransactionData> CreateCardTransaction(
            [Body] TransactionData transaction
        );


        [Post("/transactions/transactionsetup")]
        Task<TransactionSetupResponseData> TransactionSetup(
            [Body] TransactionSetupRequestData request
        );
    }
}
