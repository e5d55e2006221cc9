/*
 * Provides a XAML markup extension that looks up a resource key in the shared Translations
 * resources for the UI culture captured when the extension is created; a null key gives an empty
 * string, and a key without an entry is shown as written.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MobileTicket.Forms.Localisation
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo _cultureInfo;
        /// <summary>
        /// Lazy, so the resource manager is fetched on first lookup and then shared by every
        /// instance.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResourceManager = new Lazy<ResourceManager>(
            () => Translations.ResourceManager);

        public string Text { get; set; }

        public TranslateExtension()
        {
            _cultureInfo = CultureInfo.CurrentUICulture;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            var translation = ResourceManager.Value.GetString(Text, _cultureInfo);
            return translation ?? Text;
        }
    }
}
