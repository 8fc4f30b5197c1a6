// Cash (Kasa), bank (Banka) and cheque (CekSenet) routes of the replacement for the ERP Web API server
// (the real server cannot be had here), as KasaDB, BankaDB and CekSenetDB call them.
using ObsaLor.Models;

namespace ObsaLor.WebApi
{
    static class KasaBankaRoutes
    {
        /// <summary>A cash or bank key is the two-digit Tur followed by the Id as text: "295" is Tur 29, Id 5.</summary>
        static (int tur, int id) Anahtar(string k) =>
            k?.Length > 2 && int.TryParse(k[..2], out var t) && int.TryParse(k[2..], out var i) ? (t, i) : (0, 0);

        public static void Map(WebApplication app, ErpStore db)
        {
            string Kontrol(bool turVar, int cariId, bool hesapVar, string hesap) =>
                !turVar ? "Geçersiz işlem türü" : db.Cari(cariId) == null ? "Cari hesap bulunamadı"
                : !hesapVar ? hesap + " bulunamadı" : null;

            // ---- cash: 29 collection, 30 payment ---------------------------------------------------
            Kasa KasaSatiri(Kasa k)
            {
                k.CariAdi = db.Cari(k.CariId)?.Adi ?? k.CariAdi;
                k.KasaAdi = db.Kasalar.FirstOrDefault(x => x.a_id == k.KasaId)?.a_adi ?? k.KasaAdi;
                k.IslemTuru = ErpStore.IslemTuru(k.Tur);
                return k;
            }
            Kasa KasaBul(string key)
            {
                var (t, i) = Anahtar(key);
                return db.KasaHareketleri.FirstOrDefault(k => k.Tur == t && k.Id == i);
            }

            app.Get(db, "Kasa/List", _ => Api.Ok(db.KasaHareketleri.Select(KasaSatiri).ToList()));
            app.Post<Kasa>(db, "Kasa/Search", (f, _) =>
                Api.Ok(db.KasaHareketleri.Select(KasaSatiri).Where(k => ErpStore.Icerir(k.CariAdi, f.CariAdi)).ToList()));
            app.Post<Kasa>(db, "Kasa/Save", (k, _) =>
            {
                if (Kontrol(k.Tur is 29 or 30, k.CariId, db.Kasalar.Any(x => x.a_id == k.KasaId), "Kasa") is string hata) return Api.Hata(hata);
                if (k.SubeId == 0) k.SubeId = db.KasaHareketleri.FirstOrDefault(x => x.Id == k.Id && k.Id != 0)?.SubeId ?? db.SubeId;
                int id = db.Kaydet(db.KasaHareketleri, k, x => x.Id, (x, i) => x.Id = i);
                if (id == 0) return Api.Yok;
                if (string.IsNullOrEmpty(k.BelgeNosu)) k.BelgeNosu = $"{k.Tur}-{id:D6}";
                return Api.Ok(id);
            });
            app.Get(db, "Kasa/KasaList/{key}", k =>
            {
                var subeler = (k ?? "").Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ErpStore.Sayi).ToList();
                return Api.Ok(db.Kasalar.Where(x => subeler.Contains(x.SubeId)).ToList());
            });
            app.Get(db, "Kasa/Bring/{key}", k => KasaBul(k) is Kasa x ? Api.Ok(new[] { KasaSatiri(x) }) : Api.Yok);
            app.Get(db, "Kasa/Delete/{key}", k => KasaBul(k) is Kasa x && db.KasaHareketleri.Remove(x) ? Api.Ok(x.Id) : Api.Yok);

            // ---- bank: 27 incoming, 28 outgoing transfer, 65 card sale, 74 card purchase -----------
            Banka BankaSatiri(Banka b)
            {
                b.CariAdi = db.Cari(b.CariId)?.Adi ?? b.CariAdi;
                b.BankaAdi = db.Bankalar.FirstOrDefault(x => x.a_id == b.BankaId)?.a_adi ?? b.BankaAdi;
                b.IslemTuru = ErpStore.IslemTuru(b.Tur);
                return b;
            }
            // A card sale in n > 1 instalments lists as n rows of the same Tur/Id, the amount split evenly
            // (the last row takes the rounding) and falling due monthly after the date.
            IEnumerable<Banka> Satirlar(Banka b)
            {
                BankaSatiri(b);
                int n = b.KKSTaksit;
                if (b.Tur != 65 || n <= 1) return new[] { b };
                double pay = Math.Round(b.Tutar / n, 2);
                return Enumerable.Range(0, n).Select(i =>
                {
                    var t = ErpStore.Clone<Banka>(b);
                    t.Tutar = i < n - 1 ? pay : Math.Round(b.Tutar - pay * (n - 1), 2);
                    t.VadeTarihi = b.Tarih.AddMonths(i + 1);
                    return t;
                });
            }
            Banka BankaBul(string key)
            {
                var (t, i) = Anahtar(key);
                return db.BankaHareketleri.FirstOrDefault(b => b.Tur == t && b.Id == i);
            }

            app.Get(db, "Banka/List", _ => Api.Ok(db.BankaHareketleri.SelectMany(Satirlar).ToList()));
            app.Post<Banka>(db, "Banka/Search", (f, _) =>
                Api.Ok(db.BankaHareketleri.SelectMany(Satirlar).Where(b => ErpStore.Icerir(b.CariAdi, f.CariAdi)).ToList()));
            app.Post<Banka>(db, "Banka/Save", (b, _) =>
            {
                if (Kontrol(b.Tur is 27 or 28 or 65 or 74, b.CariId, db.Bankalar.Any(x => x.a_id == b.BankaId), "Banka") is string hata) return Api.Hata(hata);
                if (b.SubeId == 0) b.SubeId = db.BankaHareketleri.FirstOrDefault(x => x.Id == b.Id && b.Id != 0)?.SubeId ?? db.SubeId;
                int id = db.Kaydet(db.BankaHareketleri, b, x => x.Id, (x, i) => x.Id = i);
                if (id == 0) return Api.Yok;
                if (string.IsNullOrEmpty(b.BelgeNosu)) b.BelgeNosu = $"{b.Tur}-{id:D6}";
                return Api.Ok(id);
            });
            app.Get(db, "Banka/BankaList", _ => Api.Ok(db.Bankalar));
            app.Get(db, "Banka/BankaTaksitList", _ => Api.Ok(db.BankaTaksit));
            app.Get(db, "Banka/Bring/{key}", k => BankaBul(k) is Banka x ? Api.Ok(new[] { BankaSatiri(x) }) : Api.Yok);
            app.Get(db, "Banka/Delete/{key}", k => BankaBul(k) is Banka x && db.BankaHareketleri.Remove(x) ? Api.Ok(x.Id) : Api.Yok);

            // ---- cheques and notes: credits on the customer's account --------------------------------
            CekSenetKart Cek(CekSenetKart c)
            {
                c.a_cariAdi = db.Cari(c.a_cid)?.Adi ?? c.a_cariAdi;
                return c;
            }
            CekSenetKart CekBul(string key) => db.Cekler.FirstOrDefault(c => c.a_id == ErpStore.Sayi(key));

            app.Get(db, "CekSenet/List", _ => Api.Ok(db.Cekler.Select(Cek).ToList()));
            app.Post<CekSenetKart>(db, "CekSenet/Search", (f, _) =>
                Api.Ok(db.Cekler.Select(Cek).Where(c => ErpStore.Icerir(c.a_cariAdi, f.a_cariAdi)).ToList()));
            app.Post<CekSenetKart>(db, "CekSenet/Save", (c, _) =>
            {
                if (db.Cari(c.a_cid) == null) return Api.Hata("Cari hesap bulunamadı");
                var eski = c.a_id != 0 ? db.Cekler.FirstOrDefault(x => x.a_id == c.a_id) : null;
                if (c.a_subeId == 0) c.a_subeId = eski?.a_subeId ?? db.SubeId;
                if (c.a_tanzimtar == default) c.a_tanzimtar = eski?.a_tanzimtar ?? ErpStore.Bugun;
                if (c.a_cdate == default) c.a_cdate = eski?.a_cdate ?? ErpStore.Simdi;
                int id = db.Kaydet(db.Cekler, c, x => x.a_id, (x, i) => x.a_id = i);
                return id == 0 ? Api.Yok : Api.Ok(id);
            });
            app.Get(db, "CekSenet/Bring/{key}", k => CekBul(k) is CekSenetKart c ? Api.Ok(new[] { Cek(c) }) : Api.Yok);
            app.Get(db, "CekSenet/Delete/{key}", k => CekBul(k) is CekSenetKart c && db.Cekler.Remove(c) ? Api.Ok(c.a_id) : Api.Yok);
        }
    }
}
