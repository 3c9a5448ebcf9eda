using Xamarin.Forms;

namespace DraviTix.ETC
{
    /// <summary>
    /// Pads a layout by the device's safe area; the platform head supplies the effect
    /// (DraviTix.SafeAreaPaddingEffect), without it the layout is left as it is.
    /// </summary>
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("DraviTix.SafeAreaPaddingEffect")
        {
        }
    }
}
