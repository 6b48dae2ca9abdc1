/*
 * Declares two asynchronous ways to text a phone number: a free-form message and a template-based
 * pattern send.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace RalroVan.Application.Services.SmSSender
{
    public interface ISmsService
    {

        Task SendMessage(string phone, string message);
        Task SendPattern(string phone, string message);


    }
}
