/*
 * Abstracts asking an external payment gateway for a payment token for an order.
 */
using System.Threading.Tasks;

namespace RalroVan.Application.Services.PaymentGateway
{
    public interface IPaymentGatewayService
    {
        Task<PaymentGatewayResponse> GetPaymentToken(PaymentRequest request);
    }
}
