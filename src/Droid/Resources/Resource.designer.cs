// Written by the Android build from the resources in this folder; no aapt makes it for this C# head.
namespace ObsaLor.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
