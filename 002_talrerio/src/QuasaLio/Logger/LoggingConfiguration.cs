/*
 * Holds logging settings; the display Color defaults to Yellow and BuildMode to Debug unless a
 * caller sets them.
 */
namespace QuasaLio.Logger
{
    public class LoggingConfiguration
    {
        public LogggingMode mode;

        public LogLevel LogLevel { get; set; }

        public int EventId { get; set; }

        public Xamarin.Forms.Color Color { get; set; } = Xamarin.Forms.Color.Yellow;

        public BuildMode BuildMode { get; set; } = BuildMode.Debug;
    }
}
