using DraviTix.View;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
    }
}
