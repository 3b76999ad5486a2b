using Xamarin.Forms;

namespace QuasaLio.Controls
{
    /// <summary>An editor drawn without the platform's underline/background (FlatEditorRenderer).</summary>
    public class FlatEditor : Editor
    {
    }

    /// <summary>An entry drawn without the platform's underline/background (FlatEntryRenderer).</summary>
    public class FlatEntry : Entry
    {
    }

    /// <summary>A progress bar drawn in the app's colours (CustomProgressBarRenderer).</summary>
    public class CustomProgressBar : ProgressBar
    {
    }
}
