/*
 * Declares an asynchronous fetch of a JSON string using an auth token and service URI.
 */
using System.Threading.Tasks;

namespace JalbeNex.Interfaces
{
    public interface IRestWebService
    {
        Task<string> GetJsonString(string AuthToken, string ServiceUri);
    }
}
