// Data of the replacement for the ERP Web API server (the real server cannot be had here): everything
// lives in memory, loaded fresh from the seed file for each server, and is lost when it stops.
// Balances and stock quantities are never stored: they are computed from the movements.
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using ObsaLor.Models;
using WSMaster = ObsaLor.Models.Siparis.WSMaster;
using WFMaster = ObsaLor.Models.Fatura.WFMaster;

namespace ObsaLor.WebApi
{
    /// <summary>A cash box with the branch it belongs to.</summary>
    public class KasaTanim : Kasalar
    {
        public int SubeId { get; set; }
    }

    /// <summary>Opening stock of an item in the warehouse.</summary>
    public class StokAcilis
    {
        public int StokId { get; set; }
        public double Miktar { get; set; }
        public double Fiyat { get; set; }
        public DateTime Tarih { get; set; }
    }

    /// <summary>One movement on a customer's account, as the statement lists it.</summary>
    public record CariHareket(DateTime Tarih, long Sira, string Yer, int Tur, int Id, string Islem,
        string BelgeNo, double Borc, double Alacak, string Aciklama, DateTime Vade);

    /// <summary>One movement of a stock item in the warehouse.</summary>
    public record StokHareket(DateTime Tarih, long Sira, string Evrak, string BelgeNo, string Musteri,
        double Giren, double Cikan, double Fiyat, double Tutar);

    public class ErpStore
    {
        // Seeded look-ups and cards (seed.json has the same names).
        public int SubeId { get; set; } = 1;
        public string Depo { get; set; } = "MERKEZ DEPO";
        public List<Kullanici> Kullanicilar { get; set; } = new();
        public List<Doviz> Dovizler { get; set; } = new();
        public List<Ulkeler> Ulkeler { get; set; } = new();
        public List<Sehirler> Sehirler { get; set; } = new();
        public List<Birimler> Birimler { get; set; } = new();
        public List<Gruplar> Gruplar { get; set; } = new();
        public List<Bankalar> Bankalar { get; set; } = new();
        public List<BankaTaksit> BankaTaksit { get; set; } = new();
        public List<KasaTanim> Kasalar { get; set; } = new();
        public List<Cari> Cariler { get; set; } = new();
        public List<Stok> Stoklar { get; set; } = new();
        public List<StokAcilis> Acilis { get; set; } = new();

        // What the app writes.
        public List<Kasa> KasaHareketleri { get; set; } = new();
        public List<Banka> BankaHareketleri { get; set; } = new();
        public List<CekSenetKart> Cekler { get; set; } = new();
        public List<Sepet> Sepetler { get; set; } = new();
        public List<WSMaster> Siparisler { get; set; } = new();
        public List<WFMaster> Faturalar { get; set; } = new();
        /// <summary>The deletion log the app writes through SilLog/Save.</summary>
        public List<SilLog> SilLoglar { get; set; } = new();

        /// <summary>Folder where the mail routes write their messages (one .eml file each).</summary>
        [JsonIgnore] public string OutboxPath { get; private set; }

        readonly Dictionary<object, long> sira = new(ReferenceEqualityComparer.Instance);
        readonly Dictionary<string, int> sonId = new();
        long sayac;
        static readonly CultureInfo Tr = new("tr-TR");

        public static ErpStore Load(string seedFile, string outbox)
        {
            var db = JsonConvert.DeserializeObject<ErpStore>(File.ReadAllText(seedFile));
            db.OutboxPath = outbox;
            foreach (var a in db.Acilis) db.Damga(a);
            return db;
        }

        /// <summary>Stamps a new movement with its creation order, for statements of movements on the same date.</summary>
        public void Damga(object o) => sira[o] = ++sayac;
        long Sira(object o) => sira.TryGetValue(o, out var s) ? s : 0;

        /// <summary>The next id of a table; ids are not given again after a delete.</summary>
        public int YeniId(string tablo, IEnumerable<int> mevcut)
        {
            sonId.TryGetValue(tablo, out var son);
            return sonId[tablo] = Math.Max(son, mevcut.DefaultIfEmpty(0).Max()) + 1;
        }

        /// <summary>Inserts a record when its id is 0 (giving it the next id) or replaces the record with
        /// that id. Answers the id, or 0 when no record has it.</summary>
        public int Kaydet<T>(List<T> liste, T yeni, Func<T, int> idOf, Action<T, int> setId)
        {
            int id = idOf(yeni);
            if (id == 0)
            {
                setId(yeni, id = YeniId(typeof(T).Name, liste.Select(idOf)));
                liste.Add(yeni);
                Damga(yeni);
                return id;
            }
            int i = liste.FindIndex(x => idOf(x) == id);
            if (i < 0) return 0;
            sira[yeni] = Sira(liste[i]);
            liste[i] = yeni;
            return id;
        }

        public static T Clone<T>(object o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));

        public static int? Sayi(string s) => int.TryParse(s, out var i) ? i : null;

        public Cari Cari(int? id) => Cariler.FirstOrDefault(c => c.Id == id);
        public Stok Stok(int? id) => Stoklar.FirstOrDefault(s => s.Id == id);

        /// <summary>Contains-match of a search filter; a null or empty filter matches all. With
        /// harfDuyarsiz the case is ignored both the Turkish way (i/İ, ı/I) and the invariant way.</summary>
        public static bool Icerir(string metin, string aranan, bool harfDuyarsiz = false)
        {
            if (string.IsNullOrEmpty(aranan)) return true;
            if (metin == null) return false;
            if (!harfDuyarsiz) return metin.Contains(aranan, StringComparison.Ordinal);
            return Tr.CompareInfo.IndexOf(metin, aranan, CompareOptions.IgnoreCase) >= 0
                || metin.Contains(aranan, StringComparison.OrdinalIgnoreCase);
        }

        public static string IslemTuru(int tur) => tur switch
        {
            29 => "Kasa Tahsilat", 30 => "Kasa Tediye",
            27 => "Alınan Havale", 28 => "Gönderilen Havale",
            65 => "Kredi Kartı Satış", 74 => "Kredi Kartı Alış",
            _ => null
        };

        /// <summary>Today and now without a time zone, as the app's own dates travel.</summary>
        public static DateTime Bugun => new(DateTime.Today.Ticks);
        public static DateTime Simdi => new(DateTime.Now.Ticks);

        public static string FaturaNo(int id) => "F" + id.ToString("D6");

        // ---- customers -------------------------------------------------------------------------

        /// <summary>Every movement on the customer's account in date, then creation order. Sales
        /// invoices, payments (30), outgoing transfers (28) and card purchases (74) are debts; collections
        /// (29), incoming transfers (27), card sales (65) and cheques are credits.</summary>
        public List<CariHareket> CariHareketleri(int cariId)
        {
            var list = new List<CariHareket>();
            foreach (var f in Faturalar.Where(f => f.CariId == cariId))
                list.Add(new(f.Tarih, Sira(f), "Fatura", 0, f.Id, "Satış Faturası", FaturaNo(f.Id), f.Tutar, 0, "", f.Tarih));
            foreach (var k in KasaHareketleri.Where(k => k.CariId == cariId))
                list.Add(new(k.Tarih, Sira(k), "Kasa", k.Tur, k.Id, IslemTuru(k.Tur), k.BelgeNosu,
                    k.Tur == 30 ? k.Tutar : 0, k.Tur == 30 ? 0 : k.Tutar, k.Aciklama, k.VadeTarihi));
            foreach (var b in BankaHareketleri.Where(b => b.CariId == cariId))
            {
                bool borc = b.Tur == 28 || b.Tur == 74;
                list.Add(new(b.Tarih, Sira(b), "Banka", b.Tur, b.Id, IslemTuru(b.Tur), b.BelgeNosu,
                    borc ? b.Tutar : 0, borc ? 0 : b.Tutar, b.Aciklama, b.VadeTarihi));
            }
            foreach (var c in Cekler.Where(c => c.a_cid == cariId))
                list.Add(new(c.a_tanzimtar, Sira(c), "Çek/Senet", 0, c.a_id, "Çek Girişi", c.a_serino, 0, c.a_tutar, c.a_banka, c.a_vadetar));
            return list.OrderBy(h => h.Tarih).ThenBy(h => h.Sira).ToList();
        }

        static (double bakiye, string tur) Bakiye(double fark)
        {
            fark = Math.Round(fark, 2);
            return (Math.Abs(fark), fark > 0 ? "B" : fark < 0 ? "A" : "");
        }

        /// <summary>Fills the customer's Borc, Alacak, Bakiye and Bakiyetur from its movements.</summary>
        public Cari Hesapla(Cari c)
        {
            var h = CariHareketleri(c.Id);
            c.Borc = Math.Round(h.Sum(x => x.Borc), 2);
            c.Alacak = Math.Round(h.Sum(x => x.Alacak), 2);
            (c.Bakiye, c.Bakiyetur) = Bakiye(c.Borc - c.Alacak);
            return c;
        }

        public List<CariEkstre> Ekstre(Cari c)
        {
            double fark = 0;
            int n = 0;
            return CariHareketleri(c.Id).Select(h =>
            {
                fark += h.Borc - h.Alacak;
                var (bakiye, tur) = Bakiye(fark);
                return new CariEkstre
                {
                    Sira = ++n, Islem_Yeri = h.Yer, Islem_Turu = h.Islem, Tarih = h.Tarih, Belge_No = h.BelgeNo,
                    Tutar = h.Borc + h.Alacak, Aciklama = h.Aciklama, Borc = h.Borc, Alacak = h.Alacak, a_tur = h.Tur,
                    a_id = h.Id, Cari_Kodu = c.Kod, Cari_Adi = c.Adi, a_sube_id = c.SubeId, VTarih = h.Vade,
                    Dov_Cins = "TL", a_dkur = 1, a_dtut = h.Borc + h.Alacak, Bakiye = bakiye, Tur = tur
                };
            }).ToList();
        }

        // ---- stock -----------------------------------------------------------------------------

        /// <summary>Opening stock comes in; invoiced quantities go out.</summary>
        public List<StokHareket> StokHareketleri(int stokId)
        {
            var list = Acilis.Where(a => a.StokId == stokId)
                .Select(a => new StokHareket(a.Tarih, Sira(a), "Devir Fişi", "DEVİR", "", a.Miktar, 0, a.Fiyat, a.Miktar * a.Fiyat))
                .ToList();
            foreach (var f in Faturalar)
                foreach (var d in f.detays.Where(d => d.StokId?.Id == stokId))
                    list.Add(new(f.Tarih, Sira(f), "Satış Faturası", FaturaNo(f.Id), f.CariAdi, 0, d.Miktar, d.Fiyat, d.Tutar));
            return list.OrderBy(h => h.Tarih).ThenBy(h => h.Sira).ToList();
        }

        /// <summary>Fills MiktarG, MiktarC and MiktarK from the item's movements.</summary>
        public Stok Hesapla(Stok s)
        {
            var h = StokHareketleri(s.Id);
            s.MiktarG = h.Sum(x => x.Giren);
            s.MiktarC = h.Sum(x => x.Cikan);
            s.MiktarK = s.MiktarG - s.MiktarC;
            return s;
        }

        public List<StokEkstre> Ekstre(Stok s)
        {
            double kalan = 0;
            int n = 0;
            return StokHareketleri(s.Id).Select(h => new StokEkstre
            {
                Sira = ++n, Tarih = h.Tarih, Evrak_Adi = h.Evrak, Belge_No = h.BelgeNo, Musteri_Adi = h.Musteri,
                GMik = h.Giren, CMik = h.Cikan, Miktar = h.Giren + h.Cikan, Birim_Fiyat = h.Fiyat, Tutar = h.Tutar,
                KMik = (kalan += h.Giren - h.Cikan).ToString("N2", CultureInfo.InvariantCulture)
            }).ToList();
        }

        // ---- mail ------------------------------------------------------------------------------

        /// <summary>Writes a text mail to the customer's FaturaEmail into the outbox. The answer carries
        /// in deger the text the page shows, on success and on failure alike.</summary>
        public ApiRetval Mail(Cari cari, string konu, string govde)
        {
            if (string.IsNullOrWhiteSpace(cari.FaturaEmail))
            {
                var m = cari.Adi + " için e-posta adresi tanımlı değil.";
                return Api.Hata(m, m);
            }
            Directory.CreateDirectory(OutboxPath);
            var file = Path.Combine(OutboxPath, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}.eml");
            File.WriteAllText(file, $"To: {cari.FaturaEmail}\r\nSubject: {konu}\r\nDate: {DateTime.UtcNow:R}\r\n" +
                $"Content-Type: text/plain; charset=utf-8\r\n\r\n{govde}", new UTF8Encoding(false));
            var mesaj = $"{konu} {cari.FaturaEmail} adresine gönderildi.";
            return Api.Ok(mesaj, mesaj);
        }

        public static string Tutar(double d) => d.ToString("N2", Tr);

        public string EkstreMetni(Cari c)
        {
            var sb = new StringBuilder($"Sayın {c.Adi} ({c.Kod}),\r\n\r\nCari hesap ekstreniz:\r\n\r\n");
            foreach (var e in Ekstre(c))
                sb.Append($"{e.Tarih:dd.MM.yyyy}  {e.Islem_Turu,-20} {e.Belge_No,-12} Borç {Tutar(e.Borc),12}  Alacak {Tutar(e.Alacak),12}  Bakiye {Tutar(e.Bakiye),12} {e.Tur}\r\n");
            Hesapla(c);
            return sb.Append($"\r\nToplam Borç: {Tutar(c.Borc)}  Toplam Alacak: {Tutar(c.Alacak)}  Bakiye: {Tutar(c.Bakiye)} {c.Bakiyetur}\r\n").ToString();
        }

        public static string BelgeMetni(string baslik, WSMaster m)
        {
            var sb = new StringBuilder($"Sayın {m.CariAdi},\r\n\r\n{baslik} ({m.Tarih:dd.MM.yyyy}):\r\n\r\n");
            foreach (var d in m.detays)
                sb.Append($"{d.Sira,3}. {d.StokId?.Kod,-8} {d.StokId?.Adi,-30} {d.Miktar,8:0.##} {d.StokId?.Birim,-6} x {Tutar(d.Fiyat),10}  İsk. %{d.Iskonto:0.##}  = {Tutar(d.Tutar),12}\r\n");
            return sb.Append($"\r\nToplam: {Tutar(m.Tutar)}\r\n").ToString();
        }
    }
}
