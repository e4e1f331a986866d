using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using SingingTool.Controller.SynthEngine;
using SingingTool.Model.Singer;

namespace SingingTool.Controller
{
    /// <summary>
    /// The singers of the singing service: their key ranges and theme colours.
    /// </summary>
    public partial class AISingerController : BaseController
    {
        public static AISingerController Instance { get; } = new AISingerController();

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() },
        };

        private IReadOnlyDictionary<string, AISinger> _allSingers;

        private AISingerController() : base()
        {
        }

        /// <summary>
        /// The singers by id, in the service's order; fetched on first use.
        /// </summary>
        public IReadOnlyDictionary<string, AISinger> AllSingers => _allSingers ?? FetchAllSingers();

        /// <summary>
        /// Null when no singer has that id.
        /// </summary>
        public AISinger TryGetAISingerById(string id)
        {
            return id != null && AllSingers.TryGetValue(id, out AISinger singer) ? singer : null;
        }

        /// <summary>
        /// Downloads the singer list; without it the program cannot work, so a failure ends it
        /// (App shows its network message for this exception).
        /// </summary>
        public IReadOnlyDictionary<string, AISinger> FetchAllSingers()
        {
            try
            {
                string json = SynthEngineClient.Http.GetStringAsync(SynthEngineClient.ServiceUrl + "/singers").GetAwaiter().GetResult();
                _allSingers = JsonSerializer.Deserialize<List<AISinger>>(json, JsonOptions).ToDictionary(s => s.Id);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
            {
                throw new XStudioCheckNetWorkWhenInitException(e);
            }
            return _allSingers;
        }
    }

    /// <summary>
    /// The singer list could not be downloaded when the program started.
    /// </summary>
    public class XStudioCheckNetWorkWhenInitException : Exception
    {
        public XStudioCheckNetWorkWhenInitException(Exception inner) : base("The singer list cannot be fetched.", inner)
        {
        }
    }
}
