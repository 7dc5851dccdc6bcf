/*
 * Downloads the file named by the app-update endpoint into the update folder under the backup
 * folder and reports success as a boolean. ProbeAsync gets the endpoint from the helper, and
 * DownloadFile turns exceptions into a failed Result.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;

public static class FileDownloader2
{
    private static async Task<Result> DownloadFile(string src)
    {
        try
        {
            var uri = new Uri(src);
            var name = System.IO.Path.GetFileName(src);
            // The local name is the last path segment of the source, so a source ending in
            // /pkg.zip is saved as .../backup/update/pkg.zip.
            var file = AppPaths.GetBackupFolder() + @"/backup/update/" + name;

            using (var webClient = new WebClient())
            {
                Console.WriteLine(string.Format(@"URI: {0}, FILE: {1}", uri, file));

                // Download errors are caught here and URI or path errors by the outer catch, so
                // both return a failed Result.
                try { await webClient.DownloadFileTaskAsync(uri, file); } catch (Exception ex) { return Result.Fail(new ExceptionalError(ex)); }
            }
        }
        catch (Exception ex) { return Result.Fail(new ExceptionalError(ex)); }

        return Result.Ok();
    }

    public static async Task<bool> ProbeAsync()
    {
        var rh = Activate.WhateverHelper();

        var endpoint = await rh.GetAppUpdateEndpoint();
        var result = await DownloadFile(endpoint.Value);

        return result.IsSuccess;
    }
}
