using Xamarin.Forms;

namespace DraviTix
{
    public partial class MileagePage : ContentPage
    {
    }
}
