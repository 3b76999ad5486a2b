// Stand-in for the FFImageLoading.Forms / FFImageLoading.Svg.Forms packages (not served by NuGet): cached images are plain Xamarin.Forms images.
using Xamarin.Forms;

// 002 has using lines for these namespaces but uses nothing from them; a namespace exists only if it declares a type.
namespace FFImageLoading { internal static class NamespacePlaceholder { } }
namespace FFImageLoading.Work { internal static class NamespacePlaceholder { } }
namespace FFImageLoading.Helpers { internal static class NamespacePlaceholder { } }

namespace FFImageLoading.Cache
{
    public enum CacheType { All }
}

namespace FFImageLoading.Forms
{
    using FFImageLoading.Cache;

    /// <summary>An Image; CacheType is kept but nothing is cached beyond what Xamarin.Forms does.</summary>
    public class CachedImage : Image
    {
        public CacheType? CacheType { get; set; }
    }
}

namespace FFImageLoading.Svg.Forms
{
    /// <summary>A CachedImage; an SVG source is handed to Xamarin.Forms as it is.</summary>
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage { }
}
