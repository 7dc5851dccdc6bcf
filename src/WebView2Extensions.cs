/*
 * Builds a JavaScript call from a function name and arguments, each serialized to JSON and
 * separated by commas, and runs it in the web view.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Wpf;
using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;
using Newtonsoft.Json;

public static class WebView2Extensions
{
    public static async Task<string> ExecuteScriptAsync(this WebView2 webView, string functionName, params object[] args)
    {
        // For example, f with args 1 and "a" yields f(1,"a");.
        string script = $"{functionName}(";
        for (var i = 0; i < args.Length; i++)
        {
            script += JsonConvert.SerializeObject(args[i]);
            if (i < args.Length - 1)
            {
                script += ",";
            }
        }
        script += ");";
        // The instance method taking one string takes priority over this extension, so this call
        // does not recurse.
        return await webView.ExecuteScriptAsync(script);
    }
}
