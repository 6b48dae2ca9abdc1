/*
 * Requests a payment token from an external gateway by posting an order's id, price and callback
 * address as JSON, then returns the gateway's code and transaction id. The service builds a fresh
 * client from the factory per call and keeps no state between calls.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace RalroVan.Application.Services.PaymentGateway
{
    public class PaymentGatewayResponse
    {
        /// <summary>
        /// Property names are lowercase and snake_case because System.Text.Json matches names
        /// case-sensitively by default, so they must equal the response's JSON field names exactly.
        /// </summary>
        public int code { get; set; }
        public string trans_id { get; set; }
    }

    public class PaymentGatewayService : IPaymentGatewayService
    {
        private readonly IHttpClientFactory _http;
        private const string ApiKey = "YOUR_NEXTPAY_API_KEY";

        public PaymentGatewayService(IHttpClientFactory http)
        {
            _http = http;
        }

        public async Task<PaymentGatewayResponse> GetPaymentToken(PaymentRequest request)
        {
            // The anonymous object's member names become the JSON field names as written;
            // PhoneNumber is not included in the payload.
            var result = await _http.CreateClient().PostAsJsonAsync("https://nextpay.org/nx/gateway/token", new
            {
                api_key = ApiKey,
                order_id = request.OrderId,
                amount = request.Price,
                callback_uri = request.CallBackUrl,
                currency = "IRT"
            });
            // The body is deserialized whatever the HTTP status, so an error response yields
            // whatever fields it happens to contain.
            return await JsonSerializer.DeserializeAsync<PaymentGatewayResponse>(await result.Content.ReadAsStreamAsync());
        }
    }

    public class PaymentRequest
    {
        public long Price { get; set; }
        public string CallBackUrl { get; set; }
        public int OrderId { get; set; }
        public string PhoneNumber { get; set; }
    }
}
