/*
 * Turns an HTTP response into a typed result or an exception. A successful JSON body is
 * deserialized into T, and a 402 becomes a CardDeclinedException carrying the payment error code.
 * A 400 becomes a BusinessException with the server's message, and any other status throws a plain
 * Exception holding the reason phrase.
 */
using MobileTicket.Forms.Infrastructure.CustomException;
using MobileTicket.Forms.Localisation;
using MobileTicket.Forms.Services;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace System.Net.Http
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task<T> DeserializeJsonAsAsync<T>(this HttpResponseMessage response)
        {            
            if (response.IsSuccessStatusCode)
            {
                // A missing body or a 204 yields default(T), which is null for reference types.
                if (response.Content == null || response.StatusCode == System.Net.HttpStatusCode.NoContent)
                    return default(T);

                // MediaType excludes parameters, so "application/json; charset=utf-8" passes, but
                // other JSON types such as application/problem+json are rejected.
                if (!"application/json".Equals(response.Content?.Headers?.ContentType?.MediaType))
                    throw new ArgumentException(Translations.HTTPRESPONSEMESSAGEEXTENSIONS_DESERIALIZEJSONASASYNC_INVALIDCONTENTTYPE);

                using (var sr = new IO.StreamReader(await response.Content.ReadAsStreamAsync()))
                using (var jsonTextReader = new JsonTextReader(sr))
                    return new JsonSerializer().Deserialize<T>(jsonTextReader);
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
            {                
                using (var sr = new IO.StreamReader(await response.Content.ReadAsStreamAsync()))
                using (var jsonTextReader = new JsonTextReader(sr))
                {
                    var paymentError = new JsonSerializer().Deserialize<Braverix.MTicket.Shared.Payment.PaymentErrorMessage>(jsonTextReader);
                    throw new CardDeclinedException(paymentError.Code);
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                // If the 400 body can't be read as a business error, for example because it is
                // invalid JSON or deserializes to null, the catch-all below reports the reason
                // phrase instead.
                try
                {                    
                    using (var sr = new IO.StreamReader(await response.Content.ReadAsStreamAsync()))
                    using (var jsonTextReader = new JsonTextReader(sr))
                    {
                        var error = new JsonSerializer().Deserialize<BusinessErrorMessage>(jsonTextReader);
                        throw new BusinessException(error.Message);
                    }                  
                }
                catch (BusinessException)
                {
                    // Rethrown unchanged so that the catch-all below does not replace the server's
                    // message.
                    throw;
                }
                catch (Exception)
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }
            else
                throw new Exception(response.ReasonPhrase);
        }
    }

    /// <summary>
    /// Shape of a 400 error body; only Message is read.
    /// </summary>
    public class BusinessErrorMessage
    {
        public string Message { get; set; }
    }
}
