// Stands in for the phone's WebView renderer and its browser: loads the page of a WebView, tells the
// WebView it has navigated, keeps the values typed into the page's input fields (the TextScreen
// lets a person fill them) and answers the scripts the app evaluates as the card form page
// (api/credit-cards/stripeIFrame) does: savetoken(name) posts its fields to the page's token call,
// the other functions read the answer. Results come back as JSON, as Android's WebView gives them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;

namespace MobileTicket.PhoneStandIn
{
    public class WebPage
    {
        private static readonly HttpClient Http = new HttpClient();
        private static readonly ConditionalWeakTable<WebView, WebPage> Pages = new ConditionalWeakTable<WebView, WebPage>();
        private readonly WebView _view;
        private string _url;
        private bool _running;
        private string _token = string.Empty;
        private string _error = string.Empty;
        private JObject _card = new JObject();

        private WebPage(WebView view)
        {
            _view = view;
            ((IWebViewController)view).EvaluateJavaScriptRequested += Evaluate;
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                {
                    Load();
                }
            };
            Load();
        }

        /// <summary>The page's input fields in page order: id, placeholder and the value typed.</summary>
        public List<Field> Fields { get; private set; } = new List<Field>();

        /// <summary>The page on the WebView; the first call makes this its renderer.</summary>
        public static WebPage Of(WebView view) => Pages.GetValue(view, v => new WebPage(v));

        private async void Load()
        {
            var url = (_view.Source as UrlWebViewSource)?.Url;
            if (url == null)
            {
                return;
            }

            string html = null;
            using (Phone.Busy())
            {
                try
                {
                    html = await Http.GetStringAsync(url);
                }
                catch (HttpRequestException)
                {
                }
            }

            _url = url;
            Fields = Regex.Matches(html ?? string.Empty, "<input([^>]*)>")
                .Select(m => new Field { Id = Attribute(m, "id"), Placeholder = Attribute(m, "placeholder"), Value = string.Empty }).ToList();
            ((IWebViewController)_view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, _view.Source, url,
                html == null ? WebNavigationResult.Failure : WebNavigationResult.Success));
        }

        /// <summary>Runs "function(argument)"; a function the page does not have gives null, as a script error does.</summary>
        private Task<string> Evaluate(string script)
        {
            var call = Regex.Match(script, @"^\s*(\w+)\((.*)\)\s*;?\s*$");
            object result;
            switch (call.Groups[1].Value)
            {
                case "savetoken":
                    SaveToken((string)JToken.Parse(call.Groups[2].Value));
                    result = null;
                    break;
                case "IsRunning":
                    result = _running ? "true" : "false";
                    break;
                case "GetToken":
                    result = _token;
                    break;
                case "GetErrorMessage":
                    result = _error;
                    break;
                case "GetLast4":
                    result = (string)_card["last4"] ?? string.Empty;
                    break;
                case "GetCardName":
                    result = (string)_card["name"] ?? string.Empty;
                    break;
                case "GetExp_month":
                    result = (string)_card["exp_month"] ?? string.Empty;
                    break;
                case "GetExp_year":
                    result = (string)_card["exp_year"] ?? string.Empty;
                    break;
                default:
                    result = null;
                    break;
            }

            return Task.FromResult(JsonConvert.SerializeObject(result));
        }

        /// <summary>The page's savetoken: posts number, expiry (MM/YY), CVC and name to its token call.</summary>
        private async void SaveToken(string name)
        {
            _running = true;
            _token = _error = string.Empty;
            _card = new JObject();
            var exp = Value("exp").Split('/');
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["number"] = Value("number"),
                ["exp_month"] = exp[0],
                ["exp_year"] = exp.Length > 1 ? exp[1] : string.Empty,
                ["cvc"] = Value("cvc"),
                ["name"] = name
            });
            using (Phone.Busy())
            {
                try
                {
                    var response = await Http.PostAsync(new Uri(new Uri(_url), "token"), form);
                    var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                    if (response.IsSuccessStatusCode)
                    {
                        _card = answer;
                        _token = (string)answer["id"];
                    }
                    else
                    {
                        _error = answer.ToString(Formatting.None);
                    }
                }
                catch (Exception e)
                {
                    _error = new JObject { ["code"] = "network_error", ["message"] = e.Message }.ToString(Formatting.None);
                }
            }

            _running = false;
        }

        private string Value(string id) => Fields.FirstOrDefault(f => f.Id == id)?.Value ?? string.Empty;

        private static string Attribute(Match input, string name) =>
            Regex.Match(input.Groups[1].Value, name + "=\"([^\"]*)\"") is var m && m.Success ? m.Groups[1].Value : null;

        public class Field
        {
            public string Id { get; set; }

            public string Placeholder { get; set; }

            public string Value { get; set; }
        }
    }
}
