using Xamarin.Forms.Xaml;

// XamlC compiles every XAML file of the assembly, also those whose class carries no
// [XamlCompilation] of its own; a XAML error then stops the build.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
