// Basket (Sepet), order (Siparis) and invoice (Fatura) routes of the replacement for the ERP Web API
// server (the real server cannot be had here), as SepetDB, SiparisDB and FaturaDB call them.
using ObsaLor.Models;
using WSMaster = ObsaLor.Models.Siparis.WSMaster;
using WSDetay = ObsaLor.Models.Siparis.WSDetay;
using WFMaster = ObsaLor.Models.Fatura.WFMaster;

namespace ObsaLor.WebApi
{
    static class SepetRoutes
    {
        /// <summary>Splits a '|' key from its end: the last n parts, and the PDA before them.</summary>
        static (string pda, string[] son) Parca(string key, int n)
        {
            var p = (key ?? "").Split('|');
            return p.Length > n ? (string.Join("|", p[..^n]), p[^n..]) : (null, null);
        }

        public static void Map(WebApplication app, ErpStore db)
        {
            List<Sepet> Satirlar(string pda) => db.Sepetler.Where(s => s.Pda == pda).OrderBy(s => s.Sira).ToList();
            // A line carries the current stock card, quantities included.
            Sepet Satir(Sepet s)
            {
                if (db.Stok(s.StokId?.Id) is Stok st) s.StokId = db.Hesapla(st);
                return s;
            }

            // Turns the PDA's basket into an order or an invoice; each line is Fiyat less Iskonto percent
            // times Miktar, as OrderPage totals it.
            ApiRetval Belge(string key, bool fatura)
            {
                var (pda, _) = Parca(key, 1);
                var sepet = Satirlar(pda).Select(Satir).ToList();
                if (sepet.Count == 0) return Api.Hata("Sepette ürün bulunmuyor");
                if (db.Cari(sepet[0].CariId) is not Cari cari) return Api.Hata("Lütfen cari hesap seçiniz");
                // Orders and invoices share one numbering, so a document id names one document.
                int id = db.YeniId("Belge", db.Siparisler.Select(x => x.Id).Concat(db.Faturalar.Select(x => x.Id)));
                int n = 0;
                var m = new WSMaster
                {
                    Id = id, SiparisId = fatura ? 0 : id, Tarih = ErpStore.Bugun, Pda = pda, CariId = cari.Id, CariAdi = cari.Adi,
                    detays = sepet.Select(s => new WSDetay
                    {
                        Id = db.YeniId("Detay", Array.Empty<int>()), MasterId = id, Sira = ++n, Miktar = s.Miktar, Fiyat = s.Fiyat,
                        Iskonto = s.Iskonto, Tutar = s.Fiyat * (1 - s.Iskonto / 100) * s.Miktar, StokId = ErpStore.Clone<Stok>(s.StokId)
                    }).ToList()
                };
                m.Tutar = m.detays.Sum(d => d.Tutar);
                db.Sepetler.RemoveAll(s => s.Pda == pda);
                if (fatura)
                {
                    // An invoice is a sales movement: its stock goes out and the customer owes its total.
                    var f = ErpStore.Clone<WFMaster>(m);
                    db.Faturalar.Add(f);
                    db.Damga(f);
                }
                else
                {
                    db.Siparisler.Add(m);
                    db.Damga(m);
                }
                return Api.Ok(id, "Kayıt Eklendi");
            }

            // Mails an order or invoice ("id" or "id|cariId") to its customer.
            ApiRetval Gonder(string key, bool sadeceFatura)
            {
                var p = (key ?? "").Split('|');
                int? id = ErpStore.Sayi(p[0]), cariId = p.Length > 1 ? ErpStore.Sayi(p[1]) : null;
                var siparis = sadeceFatura ? null : db.Siparisler.FirstOrDefault(x => x.Id == id);
                var belge = siparis ?? ErpStore.Clone<WSMaster>(db.Faturalar.FirstOrDefault(x => x.Id == id));
                if (belge == null || (cariId != null && belge.CariId != cariId) || db.Cari(belge.CariId) is not Cari cari)
                    return Api.Hata("Kayıt bulunamadı", "Kayıt bulunamadı");
                string baslik = siparis != null ? "Sipariş " + id : "Fatura " + ErpStore.FaturaNo(belge.Id);
                return db.Mail(cari, baslik, ErpStore.BelgeMetni(baslik, belge));
            }

            app.Get(db, "Sepet/List", _ => Api.Ok(db.Sepetler.Select(Satir).ToList()));
            app.Get(db, "Sepet/Bring/{key?}", k => Api.Ok(Satirlar(k).Select(Satir).ToList()));
            app.Post<Sepet>(db, "Sepet/Save", (s, _) =>
            {
                var sepet = Satirlar(s.Pda);
                if (s.Sira != 0)
                {
                    if (sepet.FirstOrDefault(x => x.Sira == s.Sira) is not Sepet x) return Api.Yok;
                    (x.Miktar, x.Fiyat, x.Tutar, x.Iskonto) = (s.Miktar, s.Fiyat, s.Tutar, s.Iskonto);
                    return Api.Ok(x.Sira);
                }
                if (string.IsNullOrEmpty(s.Pda)) return Api.Hata("PDA bilgisi boş");
                if (db.Stok(s.StokId?.Id) == null) return Api.Hata("Stok bulunamadı");
                if (sepet.FirstOrDefault(x => x.CariId != 0) is Sepet c) (s.CariId, s.CariAdi) = (c.CariId, c.CariAdi);
                s.Sira = sepet.Select(x => x.Sira).DefaultIfEmpty(0).Max() + 1;
                db.Sepetler.Add(s);
                return Api.Ok(s.Sira);
            });
            app.Get(db, "Sepet/Delete/{key}", k =>
            {
                var (pda, son) = Parca(k, 1);
                var x = Satirlar(pda).FirstOrDefault(s => s.Sira == ErpStore.Sayi(son?[0]));
                return x != null && db.Sepetler.Remove(x) ? Api.Ok(x.Sira) : Api.Yok;
            });
            app.Get(db, "Sepet/Clean/{key}", k => Api.Ok(db.Sepetler.RemoveAll(s => s.Pda == k)));
            app.Get(db, "Sepet/Customer/{key}", k =>
            {
                var (pda, son) = Parca(k, 2);
                if (db.Cari(ErpStore.Sayi(son?[0])) is not Cari cari) return Api.Hata("Cari hesap bulunamadı");
                var sepet = Satirlar(pda);
                if (sepet.Count == 0) return Api.Hata("Sepette ürün bulunmuyor");
                sepet.ForEach(s => (s.CariId, s.CariAdi) = (cari.Id, cari.Adi));
                return Api.Ok(cari.Id);
            });
            app.Get(db, "Sepet/Order/{key}", k => Belge(k, false));
            app.Get(db, "Sepet/Invoice/{key}", k => Belge(k, true));
            app.Get(db, "Sepet/MailSend/{key}", k => Gonder(k, false));
            app.Get(db, "Fatura/FaturaSend/{key}", k => Gonder(k, true));

            Belgeler(app, db, "Siparis", db.Siparisler, x => x.Id, x => x.CariAdi, x => x.Pda);
            // Deleting an invoice takes back its stock and debt: both are computed from the invoices.
            Belgeler(app, db, "Fatura", db.Faturalar, x => x.Id, x => x.CariAdi, x => x.Pda);
        }

        /// <summary>Search (by CariAdi contains, and Pda where given), Bring and Delete of a document list.</summary>
        static void Belgeler<T>(WebApplication app, ErpStore db, string alan, List<T> liste,
            Func<T, int> id, Func<T, string> cariAdi, Func<T, string> pda) where T : class
        {
            T Bul(string key) => liste.FirstOrDefault(x => id(x) == ErpStore.Sayi(key));
            app.Post<T>(db, alan + "/Search", (f, _) => Api.Ok(liste.Where(x => ErpStore.Icerir(cariAdi(x), cariAdi(f))
                && (string.IsNullOrEmpty(pda(f)) || pda(x) == pda(f))).ToList()));
            app.Get(db, alan + "/Bring/{key}", k => Bul(k) is T m ? Api.Ok(new[] { m }) : Api.Yok);
            app.Get(db, alan + "/Delete/{key}", k => Bul(k) is T m && liste.Remove(m) ? Api.Ok(id(m)) : Api.Yok);
        }
    }
}
