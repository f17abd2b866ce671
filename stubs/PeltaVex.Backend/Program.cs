// Stand-in for the info server (company id -> organisation address) and the organisation's server
// (the PeltaVex REST API), for running the app and its tests on this machine. Entry point only;
// everything else is in BackendServer, BackendStore, SeedLoader and Routes.
//
//   dotnet run --project stubs/PeltaVex.Backend -- 5080 [seed.json]
namespace PeltaVex.Backend;

public static class Program
{
    public static void Main(string[] args) => BackendServer.Build(args).Run();
}
