/*
 * XAML markup extension that treats Text as a key in the QuasaLio.Droid.AppResources resources. It
 * looks the key up for the current culture from CrossMultilingual and returns the key itself when
 * no translation exists.
 */
using System;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuasaLio.Droid;

namespace talrerio.im.Droid.Helpers
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        private const string ResourceId = "QuasaLio.Droid.AppResources";

        /// <summary>
        /// Lazy creates the ResourceManager once, on first use, and every instance shares it.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key returns an empty string instead of null.
            if (Text == null)
            {
                return "";
            }
            var ci = CrossMultilingual.Current.CurrentCultureInfo;

            string translation = resmgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // Returns the key, which gets displayed to the user
            }
            return translation;
        }
    }
}
