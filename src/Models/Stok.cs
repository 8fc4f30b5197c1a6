/*
 * Holds one record's codes, names, prices, rates, group labels, three quantities and images as a
 * bindable model. Most setters store the value in a private backing field and then raise
 * PropertyChanged with that property's own name, so bound views refresh after each assignment; a
 * few properties skip the notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObsaLor.Models
{
    public class Stok : INotifyPropertyChanged
    {
        public int Id { get { return a_id; } set { a_id = value; onPropertyChanged(); } }
        public string Kod { get { return a_kod; } set { a_kod = value; onPropertyChanged(); } }
        public string Adi { get { return a_adi; } set { a_adi = value; onPropertyChanged(); } }
        public string Tur { get { return a_tur; } set { a_tur = value; onPropertyChanged(); } }
        /// <summary>
        /// AFiyatKurId, SFiyatKurId and KDVDahilHaric only store their values and raise no
        /// PropertyChanged, so a bound view keeps showing the old value after one of them is
        /// changed.
        /// </summary>
        public int AFiyatKurId { get { return a_afkurid; } set { a_afkurid = value; } }
        public int SFiyatKurId { get { return a_sfkurid; } set { a_sfkurid = value; } }
        public string Birim { get { return a_birim; } set { a_birim = value; onPropertyChanged(); } }
        public string Barkod { get { return a_barkod; } set { a_barkod = value; onPropertyChanged(); } }
        public double FytAlis { get { return a_afiyat; } set { a_afiyat = value; onPropertyChanged(); } }
        public double FytSatis { get { return a_sfiyat; } set { a_sfiyat = value; onPropertyChanged(); } }
        public double KdvAlis { get { return a_akdvor; } set { a_akdvor = value; onPropertyChanged(); } }
        public double KdvSatis { get { return a_skdvor; } set { a_skdvor = value; onPropertyChanged(); } }
        public string Grup1 { get { return a_grup1; } set { a_grup1 = value; onPropertyChanged(); } }
        public string Grup2 { get { return a_grup2; } set { a_grup2 = value; onPropertyChanged(); } }
        public string Grup3 { get { return a_grup3; } set { a_grup3 = value; onPropertyChanged(); } }
        public string Grup4 { get { return a_grup4; } set { a_grup4 = value; onPropertyChanged(); } }
        public double MiktarG { get { return a_gmik; } set { a_gmik = value; onPropertyChanged(); } }
        public double MiktarC { get { return a_cmik; } set { a_cmik = value; onPropertyChanged(); } }
        public double MiktarK { get { return a_kmik; } set { a_kmik = value; onPropertyChanged(); } }
        public Uri KucukResim { get { return a_kresim; } set { a_kresim = value; onPropertyChanged(); } }
        public Uri BuyukResim { get { return a_bresim; } set { a_bresim = value; onPropertyChanged(); } }
        public string KDVDahilHaric { get { return a_kdvdh; } set { a_kdvdh = value; } }
        /// <summary>
        /// Assigning Resim does not update ResimG. ResimG is a separate auto-property that is
        /// neither derived from Resim nor raises a notification, so callers must set it themselves.
        /// </summary>
        public byte[] Resim { get { return a_foto; } set { a_foto = value; onPropertyChanged(); } }
        public Xamarin.Forms.ImageSource ResimG { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling setter's property, so assigning Kod
        /// raises the event with "Kod". The null-conditional call skips raising when nothing is
        /// subscribed.
        /// </summary>
        private void onPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Backing fields start at 0 or null until set. Setters never compare old and new values,
        /// so assigning an unchanged value still raises PropertyChanged.
        /// </summary>
        int a_id;
        string a_kod;
        string a_adi;
        string a_tur;
        int a_afkurid;
        int a_sfkurid;
        string a_birim;
        string a_barkod;
        double a_afiyat;
        double a_sfiyat;
        double a_akdvor;
        double a_skdvor;
        string a_grup1;
        string a_grup2;
        string a_grup3;
        string a_grup4;
        double a_gmik;
        double a_cmik;
        double a_kmik;
        Uri a_kresim;
        Uri a_bresim;
        string a_kdvdh;
        private byte[] a_foto;
    }
}
