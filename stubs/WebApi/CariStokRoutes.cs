// Customer (Cari) and stock (Stok) routes of the replacement for the ERP Web API server (the real
// server cannot be had here), as CariDB and StokDB call them.
using ObsaLor.Models;

namespace ObsaLor.WebApi
{
    static class CariStokRoutes
    {
        public static void Map(WebApplication app, ErpStore db)
        {
            ApiRetval Cari(string key, Func<Cari, ApiRetval> f) => db.Cari(ErpStore.Sayi(key)) is Cari c ? f(c) : Api.Yok;
            ApiRetval Stok(string key, Func<Stok, ApiRetval> f) => db.Stok(ErpStore.Sayi(key)) is Stok s ? f(s) : Api.Yok;

            app.Get(db, "Cari/List", _ => Api.Ok(db.Cariler.Select(db.Hesapla).ToList()));
            app.Get(db, "Cari/Bring/{key}", k => Cari(k, c => Api.Ok(new[] { db.Hesapla(c) })));
            app.Get(db, "Cari/Delete/{key}", k => Cari(k, c => { db.Cariler.Remove(c); return Api.Ok(c.Id); }));
            app.Post<Cari>(db, "Cari/Search", (f, _) =>
                Api.Ok(db.Cariler.Where(c => ErpStore.Icerir(c.Adi, f.Adi)).Select(db.Hesapla).ToList()));
            app.Post<Cari>(db, "Cari/Save", (c, _) =>
            {
                // A record saved without a branch keeps its old one, or takes the seed's branch.
                if (c.SubeId == 0) c.SubeId = (c.Id != 0 ? db.Cari(c.Id)?.SubeId : null) ?? db.SubeId;
                int id = db.Kaydet(db.Cariler, c, x => x.Id, (x, i) => x.Id = i);
                return id == 0 ? Api.Yok : Api.Ok(id);
            });
            app.Get(db, "Cari/Ulkeler", _ => Api.Ok(db.Ulkeler));
            app.Get(db, "Cari/Sehirler", _ => Api.Ok(db.Sehirler));
            app.Get(db, "Cari/Ekstre/{key}", k => Cari(k, c => Api.Ok(db.Ekstre(c))));
            app.Get(db, "Cari/EkstreSend/{key}", k => db.Cari(ErpStore.Sayi(k)) is Cari c
                ? db.Mail(c, "Ekstre", db.EkstreMetni(c)) : Api.Hata("Kayıt bulunamadı", "Kayıt bulunamadı"));

            app.Get(db, "Stok/List", _ => Api.Ok(db.Stoklar.Select(db.Hesapla).ToList()));
            app.Get(db, "Stok/Bring/{key}", k => Stok(k, s => Api.Ok(new[] { db.Hesapla(s) })));
            app.Get(db, "Stok/Delete/{key}", k => Stok(k, s =>
            {
                db.Stoklar.Remove(s);
                db.Acilis.RemoveAll(a => a.StokId == s.Id);
                return Api.Ok(s.Id);
            }));
            app.Post<Stok>(db, "Stok/Search", (f, q) =>
            {
                bool harfDuyarsiz = bool.TryParse(q.Query["CaseInsensitive"], out var b) && b;
                return Api.Ok(db.Stoklar.Where(s => ErpStore.Icerir(s.Adi, f.Adi, harfDuyarsiz)).Select(db.Hesapla).ToList());
            });
            // Quantities are computed from movements, whatever the client sends.
            app.Post<Stok>(db, "Stok/Save", (s, _) =>
            {
                int id = db.Kaydet(db.Stoklar, s, x => x.Id, (x, i) => x.Id = i);
                return id == 0 ? Api.Yok : Api.Ok(id);
            });
            app.Get(db, "Stok/Birimler", _ => Api.Ok(db.Birimler));
            app.Get(db, "Stok/Gruplar/{key}", _ => Api.Ok(db.Gruplar));
            app.Get(db, "Stok/Ekstre/{key}", k => Stok(k, s => Api.Ok(db.Ekstre(s))));
            app.Get(db, "Stok/Store/{key}", k => Stok(k, s =>
            {
                db.Hesapla(s);
                return Api.Ok(new[] { new StokStore { Depo = db.Depo, StokAdi = s.Adi, Giren = s.MiktarG, Cikan = s.MiktarC, Kalan = s.MiktarK, Birim = s.Birim } });
            }));
        }
    }
}
