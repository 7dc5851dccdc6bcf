using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Fetches one URL into a file in chunks of bufferSize bytes. StopDownload ends a running
/// transfer; starting again goes on from the bytes already written.
/// </summary>
internal sealed class FileDownloader
{
    private static readonly HttpClient client = new HttpClient();

    private readonly string url;
    private readonly string path;
    private readonly int bufferSize;
    private long downloaded;
    private CancellationTokenSource cancellation;

    public FileDownloader(string url, string path, int bufferSize)
    {
        this.url = url;
        this.path = path;
        this.bufferSize = bufferSize;
    }

    public long Downloaded()
    {
        return Interlocked.Read(ref downloaded);
    }

    /// <summary>
    /// Completes when the whole body is written; a failed reply or a stop throws.
    /// </summary>
    public async Task StartDownloadAsync()
    {
        cancellation = new CancellationTokenSource();
        CancellationToken token = cancellation.Token;
        using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
        {
            long offset = Downloaded();
            if (offset > 0)
            {
                request.Headers.Range = new RangeHeaderValue(offset, null);
            }
            using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
            {
                response.EnsureSuccessStatusCode();
                // A server that ignores the range sends the whole body again.
                if (offset > 0 && response.StatusCode != System.Net.HttpStatusCode.PartialContent)
                {
                    offset = 0;
                    Interlocked.Exchange(ref downloaded, 0);
                }
                using (Stream source = await response.Content.ReadAsStreamAsync(token))
                using (FileStream target = new FileStream(path, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[bufferSize];
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, token);
                        Interlocked.Add(ref downloaded, read);
                    }
                }
            }
        }
    }

    public void StopDownload()
    {
        cancellation?.Cancel();
    }
}
