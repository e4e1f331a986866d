// Stand-in for the gRPC text-analysis (pronunciation) service that VeltaFen.Core's
// TextAnalyzer.TextAnalyzerClient calls: GetPronounceResult answered from the CNDictionary.Core
// pinyin table, served by Kestrel over HTTP/2 without TLS on 127.0.0.1.
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CNDictionary.Core;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using VeltaFen.Core.Text;

namespace TextAnalyzerService
{
    /// <summary>
    /// Gives one SyllableSpan per run of characters that have a reading, with the toneless pinyin
    /// of each character; other characters (punctuation, letters) separate the runs. EndLoc is
    /// exclusive.
    /// </summary>
    public class PinyinTextAnalyzer : TextAnalyzer.TextAnalyzerBase
    {
        private readonly CNDictionary.Core.CNDictionary dictionary = new CNDictionary.Core.CNDictionary();

        public override Task<PronounceResult> GetPronounceResult(RawText request, ServerCallContext context)
        {
            var text = request.PlainText;
            var result = new PronounceResult { OriginText = text };
            SyllableSpan span = null;
            for (int i = 0; i < text.Length; i++)
            {
                var item = dictionary.Translate(text[i].ToString()).FirstOrDefault();
                if (item == null)
                {
                    span = null;
                    continue;
                }
                if (span == null)
                {
                    span = new SyllableSpan { StartLoc = i, SyllableGroup = new SyllableGroup() };
                    result.PronounceItems.Add(span);
                }
                span.EndLoc = i + 1;
                span.SyllableGroup.Pinyin.Add(item.PinYin);
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Starts the service on 127.0.0.1 at the given port (0 picks a free one); the address it
        /// listens on is in the returned application's Urls. Stop it with StopAsync.
        /// </summary>
        public static async Task<WebApplication> StartAsync(int port = 0)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddGrpc();
            builder.WebHost.ConfigureKestrel(options =>
                options.Listen(IPAddress.Loopback, port, listen => listen.Protocols = HttpProtocols.Http2));
            var app = builder.Build();
            app.MapGrpcService<PinyinTextAnalyzer>();
            await app.StartAsync();
            return app;
        }
    }
}
