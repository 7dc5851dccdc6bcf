// Starts the stand-in web service (WebServiceStub.cs):
//   dotnet run --project stubs/WebService -- [--port 5080] [--seed seed.json]
// The seed file is a StubData object in JSON (users, books, consents, agreements, app version...).
using System;
using System.IO;
using Newtonsoft.Json;

int port = 5080;
var data = new StubData();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--seed") data = JsonConvert.DeserializeObject<StubData>(File.ReadAllText(args[i + 1]));
}
await using var stub = await WebServiceStub.StartAsync(data, port, mail: Console.WriteLine);
Console.WriteLine($"Web service stand-in on {stub.Url}; start the program with ALVATIX_SERVER={stub.Url}");
await stub.WaitForShutdownAsync();
