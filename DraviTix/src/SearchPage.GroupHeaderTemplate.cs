/*
 * Builds the header template for grouped items: a horizontal row holding the bound group name and
 * a tappable edit label, styled by keys looked up first in page resources, then in application
 * resources.
 */
using Plugin.CloudFirestore;
using DraviTix.CustomView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Converters;
using DraviTix.CustomRenderer;
using DraviTix.MarkupExtension;

namespace DraviTix
{
    public partial class SearchPage : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header, so every header gets its own labels and
            // recognizer, all wired to CustomerEdit_Tapped.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Orientation = StackOrientation.Horizontal };

                var lbName = new Label { Style = FindStyle("label_header") };
                lbName.SetBinding(Label.TextProperty, "Name");
                layout.Children.Add(lbName);

                var lbEdit = new Label { Text = "편집", Style = FindStyle("label_edit") };
                // IntToBoolConverter maps a Count of 0 to false, so the edit label is hidden for
                // an empty group.
                lbEdit.SetBinding(VisualElement.IsVisibleProperty, new Binding("Count", converter: new IntToBoolConverter()));
                var tap = new TapGestureRecognizer();
                tap.Tapped += CustomerEdit_Tapped;
                lbEdit.GestureRecognizers.Add(tap);
                layout.Children.Add(lbEdit);

                return layout;
            });
        }

        private Style FindStyle(string key)
        {
            // A missing key, or a value that isn't a Style, gives null and leaves the label with
            // the default style.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
