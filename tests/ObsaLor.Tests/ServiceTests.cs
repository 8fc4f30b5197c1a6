/*
 * Tests the service classes directly against the test server, checking the business rules the
 * pages rely on. The constructor points the services at the server; SignInAsAdmin sets the
 * signed-in user and the PDA key; Line and Document then build baskets under that key. The tests
 * cover login, customer statements and balances, basket to order or invoice, cash and bank lookups
 * by a combined key, and card-sale instalments. Each test checks both the reply's success flag and
 * message and the resulting records, read back through the same service classes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ObsaLor.Models;
using ObsaLor.Services;
using Xunit;

namespace ObsaLor.Tests
{
    /// <summary>The rules the pages rest on, through the app's service classes against the server.</summary>
    public class ServiceTests : AppTest
    {
        /// <summary>
        /// Each test gets a fresh instance, so every test points the services at this server before
        /// it calls any of them.
        /// </summary>
        public ServiceTests() => General.WebApiAdress = Address;

        async Task SignInAsAdmin()
        {
            Assert.True((await new KullaniciDB().Login(new Kullanici { Kod = "admin", Sifre = "1234" })).sonuc);
            // The PDA value is built from the signed-in user's id and name and is used as the
            // basket's owner key, so it must be set before any basket call.
            General.PDA = General.KUL.Id + "-" + General.KUL.Ad;
        }

        static Task<ApiRetval> Line(int stok, double miktar, double fiyat, double iskonto) => new SepetDB().Save(new Sepet
            { Pda = General.PDA, StokId = new Stok { Id = stok }, Miktar = miktar, Fiyat = fiyat, Iskonto = iskonto });

        /// <summary>A basket of 2 x 200 less 10% and 3 x 55 (525) for customer 2, as the given document.</summary>
        async Task<int> Document(bool fatura)
        {
            await Line(1, 2, 200, 10);
            await Line(2, 3, 55, 0);
            // The customer must be attached before conversion, because converting without one is
            // refused.
            Assert.True((await new SepetDB().Customer(General.PDA + "|2|" + General.KUL.Id)).sonuc);
            var r = fatura ? await new SepetDB().Invoice(General.PDA + "|1") : await new SepetDB().Order(General.PDA + "|1");
            Assert.True(r.sonuc, r.mesaj);
            return Convert.ToInt32(r.deger);
        }

        [Fact]
        public async Task LoginRefusesAWrongPasswordWithTheReasonAndSetsTheUserOnARightOne()
        {
            var wrong = await new KullaniciDB().Login(new Kullanici { Kod = "admin", Sifre = "12345" });
            Assert.False(wrong.sonuc);
            Assert.Equal("Kullanıcı kodu veya şifre hatalı", wrong.mesaj);
            // A failed login leaves the current user unset, rather than keeping a partial user.
            Assert.Null(General.KUL);

            Assert.True((await new KullaniciDB().Login(new Kullanici { Kod = "kisitli", Sifre = "1234" })).sonuc);
            Assert.Equal(("kisitli", 2, "Hayır"), (General.KUL.Kod, General.KUL.Id, General.KUL.Siler));
        }

        [Fact]
        public async Task StatementAndBalanceFollowCollectionPaymentAndInvoice()
        {
            await SignInAsAdmin();
            var kasa = new KasaDB();
            Assert.True((await kasa.Save(new Kasa { Tur = 29, CariId = 2, KasaId = 1, Tarih = DateTime.Today, Tutar = 100 })).sonuc);
            Assert.True((await kasa.Save(new Kasa { Tur = 30, CariId = 2, KasaId = 1, Tarih = DateTime.Today, Tutar = 40 })).sonuc);
            int fatura = await Document(true);

            var ekstre = await new CariDB().Ekstre(2);
            // Running balance: the 100 collection is credit (100, A); the 40 payment is debit (60,
            // A); the 525 invoice is debit (465, B), so the side flips to B once debit passes
            // credit.
            Assert.Equal(new[] { ("Kasa Tahsilat", 0d, 100d, 100d, "A"), ("Kasa Tediye", 40, 0, 60, "A"), ("Satış Faturası", 525, 0, 465, "B") },
                ekstre.Select(e => (e.Islem_Turu, e.Borc, e.Alacak, e.Bakiye, e.Tur)));
            var cari = await new CariDB().Bring(2);
            // Totals match the statement: debit 40 + 525 = 565, credit 100, balance 465 on side B.
            Assert.Equal((565d, 100d, 465d, "B"), (cari.Borc, cari.Alacak, cari.Bakiye, cari.Bakiyetur));
            Assert.Empty(await new CariDB().Ekstre(1));

            // Deleting the invoice takes back its debt and its stock.
            Assert.True((await new FaturaDB().Delete(fatura)).sonuc);
            cari = await new CariDB().Bring(2);
            Assert.Equal((60d, "A"), (cari.Bakiye, cari.Bakiyetur));
            Assert.Equal(100, (await new StokDB().Bring(1)).MiktarK);
        }

        [Fact]
        public async Task BasketBecomesAnOrderOrAnInvoiceWithItsTotalAndOnlyTheInvoiceTakesStockOut()
        {
            await SignInAsAdmin();
            var sepet = new SepetDB();
            // An empty basket can't become an order, and a customer can't be attached to it
            // either.
            Assert.Equal("Sepette ürün bulunmuyor", (await sepet.Order(General.PDA + "|1")).mesaj);
            Assert.False((await sepet.Customer(General.PDA + "|2|1")).sonuc);
            await Line(1, 1, 200, 0);
            Assert.Equal("Lütfen cari hesap seçiniz", (await sepet.Invoice(General.PDA + "|1")).mesaj);
            // The basket is cleared so that Document below starts from an empty basket and its 525
            // total holds.
            Assert.True((await sepet.Clean(General.PDA)).sonuc);

            var siparis = (await new SiparisDB().Bring(await Document(false))).Single();
            Assert.Equal((525d, 2, "BETA TİCARET"), (siparis.Tutar, siparis.CariId, siparis.CariAdi));
            Assert.Equal(new[] { 360d, 165 }, siparis.detays.Select(d => d.Tutar));
            Assert.Empty(await sepet.Bring(General.PDA));
            // Turning the basket into an order leaves the stock's outgoing quantity at 0.
            Assert.Equal(0, (await new StokDB().Bring(1)).MiktarC);

            var fatura = (await new FaturaDB().Bring(await Document(true))).Single();
            Assert.Equal(525, fatura.Tutar);
            Assert.Empty(await sepet.Bring(General.PDA));
            var stok = await new StokDB().Bring(1);
            // The invoice takes the 2 units out: outgoing 2, remaining 100 − 2 = 98.
            Assert.Equal((2d, 98d), (stok.MiktarC, stok.MiktarK));
            var depo = (await new StokDB().Store(2)).Single();
            // For stock 2, 250 in minus 3 sold leaves 247.
            Assert.Equal(("MERKEZ DEPO", 250d, 3d, 247d), (depo.Depo, depo.Giren, depo.Cikan, depo.Kalan));
        }

        [Fact]
        public async Task CashAndBankRecordsAreFoundAndDeletedByTurThenId()
        {
            await SignInAsAdmin();
            var kasa = new KasaDB();
            var banka = new BankaDB();
            int k = Convert.ToInt32((await kasa.Save(new Kasa { Tur = 30, CariId = 1, KasaId = 1, Tarih = DateTime.Today, Tutar = 10 })).deger);
            int b = Convert.ToInt32((await banka.Save(new Banka { Tur = 27, CariId = 1, BankaId = 2, Tarih = DateTime.Today, Tutar = 20 })).deger);

            // The lookup key is the record type's digits followed by the id, e.g. type 30 and id 7
            // give 307, so the same id under another type finds nothing.
            Assert.Equal((30, k, "MERKEZ KASA"), ((await kasa.Bring(int.Parse("30" + k))) is var x ? (x.Tur, x.Id, x.KasaAdi) : default));
            // A miss is returned as a record with id 0, not as null.
            Assert.Equal(0, (await kasa.Bring(int.Parse("29" + k))).Id);
            Assert.False((await kasa.Delete(long.Parse("29" + k))).sonuc);
            Assert.True((await kasa.Delete(long.Parse("30" + k))).sonuc);
            Assert.Equal(0, (await kasa.Bring(int.Parse("30" + k))).Id);

            Assert.Equal((27, b, "İŞ BANKASI"), ((await banka.Bring(int.Parse("27" + b))) is var y ? (y.Tur, y.Id, y.BankaAdi) : default));
            Assert.False((await banka.Delete(long.Parse("28" + b))).sonuc);
            Assert.True((await banka.Delete(long.Parse("27" + b))).sonuc);
            Assert.Empty(await banka.List());
        }

        [Fact]
        public async Task CardSaleListsAsMonthlyInstalmentsAndDeletingOneDeletesTheSale()
        {
            await SignInAsAdmin();
            var banka = new BankaDB();
            var tarih = new DateTime(2025, 1, 31);
            // Worked example: 100 over 3 instalments gives 33.33, 33.33 and 100 − 66.66 = 33.34,
            // so the last instalment takes the rounding remainder.
            await banka.Save(new Banka { Tur = 65, CariId = 3, BankaId = 1, Tarih = tarih, Tutar = 100, KKSTaksit = 3 });
            await banka.Save(new Banka { Tur = 27, CariId = 3, BankaId = 1, Tarih = tarih, Tutar = 5 });

            var taksitler = (await banka.List()).Where(t => t.Tur == 65).ToList();
            Assert.Equal(new[] { 33.33, 33.33, 33.34 }, taksitler.Select(t => t.Tutar));
            // Due dates step one month at a time from January 31, each counted from the original
            // date and held to that month's end: February 28, March 31, April 30.
            Assert.Equal(new[] { new DateTime(2025, 2, 28), new DateTime(2025, 3, 31), new DateTime(2025, 4, 30) }, taksitler.Select(t => t.VadeTarihi));
            // Customer 3's credit is the 100 sale plus the 5 record, 105.
            Assert.Equal(105, (await new CariDB().Bring(3)).Alacak);

            // The key uses the middle instalment's id, yet all three are removed, so deleting one
            // instalment deletes the whole sale.
            Assert.True((await banka.Delete(long.Parse("65" + taksitler[1].Id))).sonuc);
            Assert.Equal(new[] { 27 }, (await banka.List()).Select(t => t.Tur));
        }
    }
}
