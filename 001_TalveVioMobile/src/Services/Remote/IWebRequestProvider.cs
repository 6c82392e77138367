/*
 * Declares generic JSON request calls: a GET, a POST with a typed body, and a POST with no body.
 */
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote
{
    public interface IWebRequestProvider
    {
        Task<T> GetAsync<T>(string uri);

        Task<TResponse> PostAsync<TRequest, TResponse>(string uri, TRequest data);

        Task<TResponse> PostAsync<TResponse>(string uri);
    }
}
