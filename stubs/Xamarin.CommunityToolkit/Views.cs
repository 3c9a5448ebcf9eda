// Stand-in for Xamarin.CommunityToolkit (UI.Views: Expander, TabView, TabViewItem, RangeSlider): plain Forms layouts
// that the text screen walks; a header tap, a tab button and the slider's values act as on a device.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A header that shows or hides its content when tapped. Tapping flips
    /// <see cref="IsExpanded"/>, then raises <see cref="Tapped"/>.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o));

        public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public Expander()
        {
            headerTap.Tapped += (s, e) =>
            {
                IsExpanded = !IsExpanded;
                Tapped?.Invoke(this, EventArgs.Empty);
            };
            base.Content = layout;
        }

        /// <summary>Raised after a header tap changed <see cref="IsExpanded"/>.</summary>
        public event EventHandler Tapped;

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public new View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        void OnHeaderChanged(View oldHeader)
        {
            oldHeader?.GestureRecognizers.Remove(headerTap);
            Header?.GestureRecognizers.Add(headerTap);
            Arrange();
        }

        /// <summary>Lays out the header, then the content while expanded.</summary>
        void Arrange()
        {
            // The content is added or removed at once, with none of the expand and collapse
            // animation the toolkit's Expander plays.
            layout.Children.Clear();
            if (Header != null)
                layout.Children.Add(Header);
            if (IsExpanded && Content != null)
                layout.Children.Add(Content);
        }
    }

    /// <summary>Where the tab strip sits.</summary>
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    /// <summary>The selected tab changed.</summary>
    public class TabSelectionChangedEventArgs : EventArgs
    {
        public int NewPosition { get; set; }

        public int OldPosition { get; set; }
    }

    /// <summary>One tab: its title (<see cref="Text"/>) and its content.</summary>
    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem));

        /// <summary>
        /// In this stub the tab colors and fonts, and their selected forms, are only stored: the
        /// tab buttons show just Text, unlike the toolkit, which styles each tab header with these
        /// values.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default);

        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default);

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(TabViewItem));

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabViewItem), 14d);

        public static readonly BindableProperty FontSizeSelectedProperty = BindableProperty.Create(nameof(FontSizeSelected), typeof(double), typeof(TabViewItem), 14d);

        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(TabViewItem), FontAttributes.None);

        public static readonly BindableProperty FontAttributesSelectedProperty = BindableProperty.Create(nameof(FontAttributesSelected), typeof(FontAttributes), typeof(TabViewItem), FontAttributes.None);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color TextColorSelected
        {
            get => (Color)GetValue(TextColorSelectedProperty);
            set => SetValue(TextColorSelectedProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double FontSizeSelected
        {
            get => (double)GetValue(FontSizeSelectedProperty);
            set => SetValue(FontSizeSelectedProperty, value);
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }

        public FontAttributes FontAttributesSelected
        {
            get => (FontAttributes)GetValue(FontAttributesSelectedProperty);
            set => SetValue(FontAttributesSelectedProperty, value);
        }
    }

    /// <summary>
    /// Tabs: a strip with one button per tab and the tabs' contents, of which only the selected
    /// one is visible. Choosing a tab sets <see cref="SelectedIndex"/> and raises
    /// <see cref="SelectionChanged"/>.
    /// </summary>
    [ContentProperty(nameof(TabItems))]
    public class TabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TabView)b).OnSelectedIndexChanged((int)o, (int)n));

        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top, propertyChanged: (b, o, n) => ((TabView)b).Arrange());

        /// <summary>
        /// The strip color, strip height, indicator color and content background are stored but
        /// never applied to the strip or the contents here, unlike the toolkit, which lays out and
        /// paints its tab strip with them.
        /// </summary>
        public static readonly BindableProperty TabStripBackgroundColorProperty = BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabView), Color.Default);

        public static readonly BindableProperty TabStripHeightProperty = BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), 48d);

        public static readonly BindableProperty TabIndicatorColorProperty = BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default);

        public static readonly BindableProperty TabContentBackgroundColorProperty = BindableProperty.Create(nameof(TabContentBackgroundColor), typeof(Color), typeof(TabView), Color.Default);

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        readonly StackLayout strip = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly StackLayout contents = new StackLayout { Spacing = 0 };

        public TabView()
        {
            TabItems.CollectionChanged += (s, e) => Arrange();
            base.Content = layout;
            Arrange();
        }

        public event EventHandler<TabSelectionChangedEventArgs> SelectionChanged;

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabStripPlacement TabStripPlacement
        {
            get => (TabStripPlacement)GetValue(TabStripPlacementProperty);
            set => SetValue(TabStripPlacementProperty, value);
        }

        public Color TabStripBackgroundColor
        {
            get => (Color)GetValue(TabStripBackgroundColorProperty);
            set => SetValue(TabStripBackgroundColorProperty, value);
        }

        public double TabStripHeight
        {
            get => (double)GetValue(TabStripHeightProperty);
            set => SetValue(TabStripHeightProperty, value);
        }

        public Color TabIndicatorColor
        {
            get => (Color)GetValue(TabIndicatorColorProperty);
            set => SetValue(TabIndicatorColorProperty, value);
        }

        public Color TabContentBackgroundColor
        {
            get => (Color)GetValue(TabContentBackgroundColorProperty);
            set => SetValue(TabContentBackgroundColorProperty, value);
        }

        void OnSelectedIndexChanged(int oldIndex, int newIndex)
        {
            ShowSelected();
            SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs { OldPosition = oldIndex, NewPosition = newIndex });
        }

        /// <summary>Rebuilds the strip and the contents from <see cref="TabItems"/>.</summary>
        void Arrange()
        {
            strip.Children.Clear();
            contents.Children.Clear();
            for (int i = 0; i < TabItems.Count; i++)
            {
                int index = i;
                // Each tab header here is a plain Button bound only to the item's Text, not the
                // toolkit's styled tab header.
                var button = new Button();
                button.SetBinding(Button.TextProperty, new Binding(nameof(TabViewItem.Text), source: TabItems[i]));
                button.Clicked += (s, e) => SelectedIndex = index;
                strip.Children.Add(button);
                contents.Children.Add(TabItems[i]);
            }
            layout.Children.Clear();
            layout.Children.Add(TabStripPlacement == TabStripPlacement.Top ? strip : contents);
            layout.Children.Add(TabStripPlacement == TabStripPlacement.Top ? contents : strip);
            ShowSelected();
        }

        void ShowSelected()
        {
            for (int i = 0; i < TabItems.Count; i++)
                TabItems[i].IsVisible = i == SelectedIndex;
        }
    }

    /// <summary>
    /// A slider with a lower and an upper thumb. Values are kept on the steps from
    /// <see cref="MinimumValue"/> and within Minimum ≤ Lower ≤ Upper ≤ Maximum;
    /// <see cref="UpperValueChanged"/> is raised when the upper value changes.
    /// </summary>
    public class RangeSlider : ContentView
    {
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(double), typeof(RangeSlider), 0d, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(double), typeof(RangeSlider), 1d, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue), typeof(double), typeof(RangeSlider), 0d, propertyChanged: OnRangeChanged);

        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create(nameof(LowerValue), typeof(double), typeof(RangeSlider), 0d, BindingMode.TwoWay, coerceValue: (b, v) => ((RangeSlider)b).Coerce((double)v, ((RangeSlider)b).MinimumValue, ((RangeSlider)b).UpperValue));

        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create(nameof(UpperValue), typeof(double), typeof(RangeSlider), 1d, BindingMode.TwoWay, coerceValue: (b, v) => ((RangeSlider)b).Coerce((double)v, ((RangeSlider)b).LowerValue, ((RangeSlider)b).MaximumValue), propertyChanged: (b, o, n) => ((RangeSlider)b).UpperValueChanged?.Invoke(b, EventArgs.Empty));

        /// <summary>
        /// The thumb size, track size, label style and the track and thumb colors are stored but
        /// drawn with nowhere in this stub, unlike the toolkit's RangeSlider, which renders its
        /// track, thumbs and value labels from them.
        /// </summary>
        public static readonly BindableProperty LowerThumbSizeProperty = BindableProperty.Create(nameof(LowerThumbSize), typeof(double), typeof(RangeSlider), 28d);

        public static readonly BindableProperty TrackSizeProperty = BindableProperty.Create(nameof(TrackSize), typeof(double), typeof(RangeSlider), 4d);

        public static readonly BindableProperty ValueLabelStyleProperty = BindableProperty.Create(nameof(ValueLabelStyle), typeof(Style), typeof(RangeSlider));

        public static readonly BindableProperty TrackColorProperty = BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public static readonly BindableProperty TrackHighlightColorProperty = BindableProperty.Create(nameof(TrackHighlightColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public static readonly BindableProperty UpperThumbColorProperty = BindableProperty.Create(nameof(UpperThumbColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public static readonly BindableProperty UpperThumbBorderColorProperty = BindableProperty.Create(nameof(UpperThumbBorderColor), typeof(Color), typeof(RangeSlider), Color.Default);

        public event EventHandler UpperValueChanged;

        /// <summary>The upper thumb as a plain slider over 0..<see cref="MaximumValue"/>, so a screen can move it.</summary>
        public RangeSlider()
        {
            // Only the upper value gets a control here, and the lower value has no thumb, unlike
            // the toolkit's slider with two thumbs; this slider's Minimum is not bound, so it
            // stays at the Forms default of 0 rather than following MinimumValue.
            var thumb = new Slider();
            thumb.SetBinding(Slider.MaximumProperty, new Binding(nameof(MaximumValue), source: this));
            thumb.SetBinding(Slider.ValueProperty, new Binding(nameof(UpperValue), BindingMode.TwoWay, source: this));
            Content = thumb;
        }

        public double MinimumValue
        {
            get => (double)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public double StepValue
        {
            get => (double)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public double UpperValue
        {
            get => (double)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public double LowerThumbSize
        {
            get => (double)GetValue(LowerThumbSizeProperty);
            set => SetValue(LowerThumbSizeProperty, value);
        }

        public double TrackSize
        {
            get => (double)GetValue(TrackSizeProperty);
            set => SetValue(TrackSizeProperty, value);
        }

        public Style ValueLabelStyle
        {
            get => (Style)GetValue(ValueLabelStyleProperty);
            set => SetValue(ValueLabelStyleProperty, value);
        }

        public Color TrackColor
        {
            get => (Color)GetValue(TrackColorProperty);
            set => SetValue(TrackColorProperty, value);
        }

        public Color TrackHighlightColor
        {
            get => (Color)GetValue(TrackHighlightColorProperty);
            set => SetValue(TrackHighlightColorProperty, value);
        }

        public Color UpperThumbColor
        {
            get => (Color)GetValue(UpperThumbColorProperty);
            set => SetValue(UpperThumbColorProperty, value);
        }

        public Color UpperThumbBorderColor
        {
            get => (Color)GetValue(UpperThumbBorderColorProperty);
            set => SetValue(UpperThumbBorderColorProperty, value);
        }

        /// <summary>Puts <paramref name="value"/> on the nearest step, then within [low, high].</summary>
        double Coerce(double value, double low, double high)
        {
            if (StepValue > 0)
                value = MinimumValue + Math.Round((value - MinimumValue) / StepValue) * StepValue;
            return Math.Max(low, Math.Min(high, value));
        }

        static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var slider = (RangeSlider)bindable;
            slider.CoerceValue(UpperValueProperty);
            slider.CoerceValue(LowerValueProperty);
        }
    }
}
