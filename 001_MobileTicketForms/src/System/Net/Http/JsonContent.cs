/*
 * Wraps an object as HTTP content by serializing it to JSON in memory and labelling the content
 * application/json.
 */
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace System.Net.Http
{
    public class JsonContent : StreamContent
    {
        JsonContent(Stream stream) : base(stream)
        {
            this.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
        }

        static Stream GetContentStream<T>(T item)
        {
            var stream = new MemoryStream();

            // Writes UTF-8 without a byte-order mark. leaveOpen keeps the memory stream usable
            // after the writer is disposed, and disposing the writer flushes the JSON into the
            // stream.
            var streamWriter = new StreamWriter(
                stream: stream,
                encoding: new UTF8Encoding(encoderShouldEmitUTF8Identifier: false),
                bufferSize: 4096,
                leaveOpen: true);

            var serializer = new JsonSerializer();

            using (streamWriter)
                serializer.Serialize(streamWriter, item);

            // Rewound so the content is read from the first byte and not from the end.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        public static JsonContent Of<T>(T item)
            => new JsonContent(GetContentStream<T>(item));
    }
}
