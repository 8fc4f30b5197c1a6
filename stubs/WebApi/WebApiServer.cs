// Host of the replacement for the ERP Web API server (the real server cannot be had here): an ASP.NET
// Core minimal API whose routes (all under /Api/) answer with the app's ApiRetval shape.
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ObsaLor.Models;

namespace ObsaLor.WebApi
{
    public static class WebApiServer
    {
        /// <summary>Builds a server with fresh data. Arguments: --urls (as in ASP.NET Core), --seed FILE
        /// (default seed.json beside the assembly), --outbox FOLDER (default outbox beside it).</summary>
        public static WebApplication Create(string[] args)
        {
            // No file watching of settings: tests start many servers one after another.
            var builder = WebApplication.CreateBuilder(args.Append("--hostBuilder:reloadConfigOnChange=false").ToArray());
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var db = ErpStore.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"),
                builder.Configuration["outbox"] ?? Path.Combine(AppContext.BaseDirectory, "outbox"));
            builder.Services.AddSingleton(db);
            var app = builder.Build();

            app.Post<Kullanici>(db, "Kullanici/Login", (u, _) =>
                db.Kullanicilar.FirstOrDefault(k => k.Kod == u.Kod && k.Sifre == u.Sifre) is Kullanici k
                    ? Api.Ok(new[] { k }) : Api.Hata("Kullanıcı kodu veya şifre hatalı"));
            app.Get(db, "Doviz/List", _ => Api.Ok(db.Dovizler));
            app.Post<SilLog>(db, "SilLog/Save", (s, _) => { db.SilLoglar.Add(s); return Api.Ok(db.SilLoglar.Count); });

            CariStokRoutes.Map(app, db);
            KasaBankaRoutes.Map(app, db);
            SepetRoutes.Map(app, db);
            return app;
        }

        /// <summary>The in-memory data of a server built by Create (deletion log, outbox path, ...).</summary>
        public static ErpStore Store(WebApplication app) => app.Services.GetRequiredService<ErpStore>();
    }

    /// <summary>Reply helpers and route mapping; every handler runs under the store's lock.</summary>
    public static class Api
    {
        public static ApiRetval Ok(object deger, string mesaj = "") => new() { sonuc = true, deger = deger, mesaj = mesaj };

        public static ApiRetval Hata(string mesaj, object deger = null) =>
            new() { sonuc = false, deger = deger ?? Array.Empty<object>(), mesaj = mesaj };

        public static ApiRetval Yok => Hata("Kayıt bulunamadı");

        /// <summary>GET /Api/path; the handler gets the route value {key} (decoded), or null.</summary>
        public static void Get(this WebApplication app, ErpStore db, string path, Func<string, ApiRetval> f) =>
            app.MapGet("/Api/" + path, (HttpContext c) => Yaz(db, () => f(c.Request.RouteValues["key"] as string)));

        /// <summary>POST /Api/path with a JSON body read by Newtonsoft as T.</summary>
        public static void Post<T>(this WebApplication app, ErpStore db, string path, Func<T, HttpRequest, ApiRetval> f) =>
            app.MapPost("/Api/" + path, async (HttpContext c) =>
            {
                var json = await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync();
                return Yaz(db, () => JsonConvert.DeserializeObject<T>(json) is T body ? f(body, c.Request) : Hata("İstek boş"));
            });

        static IResult Yaz(ErpStore db, Func<ApiRetval> f)
        {
            string json;
            lock (db)
            {
                try { json = JsonConvert.SerializeObject(f()); }
                catch (Exception ex) { json = JsonConvert.SerializeObject(Hata(ex.Message)); }
            }
            return Results.Content(json, "application/json", Encoding.UTF8);
        }
    }
}
