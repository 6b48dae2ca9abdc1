/*
 * Sends SMS messages by posting JSON commands to one provider endpoint through a client created
 * from the factory on each call. SendMessage posts a free-form text to a one-element recipient
 * array, and SendPattern posts a template code with the text filling its single variable. Neither
 * method returns the provider's answer; each writes the response body to the console.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace RalroVan.Application.Services.SmSSender
{
    public class SmsService : ISmsService
    {
        private readonly IHttpClientFactory _client;

        public SmsService(IHttpClientFactory client)
        {
            _client = client;
        }

        public async Task SendMessage(string phone, string text)
        {
            var result = await _client.CreateClient().PostAsJsonAsync("https://ippanel.com/api/select",
                new
                {
                    op = "send",
                    uname = "panel_user",
                    pass = "YOUR_SMS_PASSWORD",
                    message = text,
                    from = "+983000000000",
                    to = new string[] { phone }
                });

            // The response body is only printed, so callers never see whether the send succeeded.
            Console.WriteLine(await result.Content.ReadAsStringAsync());
        }
        /// <summary>
        /// Field names differ from SendMessage (user instead of uname, fromNum and toNum instead of
        /// from and to), so the two requests cannot share one payload shape.
        /// </summary>
        public async Task SendPattern(string phone, string text)
        {
            var result = await _client.CreateClient().PostAsJsonAsync("https://ippanel.com/api/select",
                new
                {
                    op = "pattern",
                    user = "panel_user",
                    pass = "YOUR_SMS_PASSWORD",
                    fromNum = "+983000000000",
                    toNum = phone,
                    patternCode = "YOUR_PATTERN_CODE",
                    inputData = new object[]
                       {
                           new {varName = text}
                       }
                });

            Console.WriteLine(await result.Content.ReadAsStringAsync());
        }
    }
}
