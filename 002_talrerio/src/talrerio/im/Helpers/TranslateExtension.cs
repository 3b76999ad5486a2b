/*
 * XAML markup extension that looks Text up as a resource key in the culture given by
 * Plugin.Multilingual. It returns an empty string when no key is set and the key itself when no
 * translation is found.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "QuasaLio.AppResources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;


            // return translated text.
            string translation = resmgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }

        /// <summary>
        /// Created on first use and shared by all instances; it reads the AppResources resources of
        /// this assembly.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
    }
}
