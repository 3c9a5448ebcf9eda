namespace DraviTix.Droid
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource
    {
        static Resource()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public partial class Drawable
        {
            // aapt resource value: 0x7f070000
            public const int calendar = 2131165184;

            // aapt resource value: 0x7f070001
            public const int notification = 2131165185;

            // aapt resource value: 0x7f070002
            public const int picker_down = 2131165186;

            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Drawable()
            {
            }
        }

        public partial class Layout
        {
            // aapt resource value: 0x7f0b0000
            public const int Tabbar = 2131427328;

            // aapt resource value: 0x7f0b0001
            public const int Toolbar = 2131427329;

            static Layout()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Layout()
            {
            }
        }

        public partial class Style
        {
            // aapt resource value: 0x7f110000
            public const int MainTheme = 2131820544;

            // aapt resource value: 0x7f110001
            public const int MyTheme_Splash = 2131820545;
        }
    }
}
