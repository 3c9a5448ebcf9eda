using Color = Xamarin.Forms.Color;
using Common_QuickStd;
using Common_QuickStd.QuickCell;
using Common_QuickStd.WebServices;
using FreezLibrary;
using Plugin.CloudFirestore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderUsed : ContentPage
    {
    }
}
