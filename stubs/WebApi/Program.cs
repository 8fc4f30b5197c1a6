// Entry point of the replacement for the ERP Web API server (the real one cannot be had here).
// Run: dotnet run --project stubs/WebApi -- --urls http://127.0.0.1:5080 [--seed file] [--outbox folder]
ObsaLor.WebApi.WebApiServer.Create(args).Run();
