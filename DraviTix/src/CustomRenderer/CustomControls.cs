namespace DraviTix.CustomRenderer
{
    using Xamarin.Forms;

    /// <summary>
    /// Border of a CustomEntry drawn by the platform renderer.
    /// </summary>
    public enum EBorderLine
    {
        NONE,
        LINE
    }

    /// <summary>
    /// Editor whose platform renderer removes the native underline.
    /// </summary>
    public class CustomEditor : Editor
    {
    }

    /// <summary>
    /// Picker whose platform renderer draws it without the native underline.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
