using Common.Constant;
using Common.Interface;
using DraviTix.Common;
using DraviTix.Common.View;
using DraviTix.CustomView.Animation;
using DraviTix.Helpers;
using DraviTix.View.Chat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DraviTix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell {
    }
}
