/*
 * Declares one call that returns configuration as key-value string pairs, with a flag that selects
 * a cached copy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalveVio.Mobile.Services.Remote.Setting
{
    public interface IAppConfig
    {
        Task<List<KeyValuePair<string, string>>> GetConfigAsync(bool useCache);
    }
}
