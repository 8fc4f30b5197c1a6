/*
 * Holds the plain data for one menu entry; TargetType defaults to MainPageDetail, so an entry that
 * sets none opens that page.
 */
using System;

namespace ObsaLor.Views.Main
{
    public class MainPageMenuItem
    {
        public MainPageMenuItem()
        {
            TargetType = typeof(MainPageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
