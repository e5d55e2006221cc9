// Stands in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView: an Image showing BarcodeValue encoded
// by ZXing.Net in BarcodeFormat with BarcodeOptions, as a bitmap; the encoded Matrix stays readable
// for the phone stand-in's text screen.
using System.IO;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE,
            propertyChanged: (view, oldValue, newValue) => ((ZXingBarcodeImageView)view).Encode());

        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView),
            propertyChanged: (view, oldValue, newValue) => ((ZXingBarcodeImageView)view).Encode());

        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
            propertyChanged: (view, oldValue, newValue) => ((ZXingBarcodeImageView)view).Encode());

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        /// <summary>
        /// The encoded barcode (true = dark module); null while there is no value.
        /// </summary>
        public BitMatrix Matrix { get; private set; }

        /// <summary>
        /// The stub encodes on every change of format, value or options, and draws the barcode
        /// itself as a BMP for Source. The library's view leaves drawing to a platform renderer.
        /// </summary>
        private void Encode()
        {
            if (string.IsNullOrEmpty(BarcodeValue))
            {
                Matrix = null;
                Source = null;
                return;
            }
            Matrix = new BarcodeWriterGeneric { Format = BarcodeFormat, Options = BarcodeOptions ?? new EncodingOptions() }.Encode(BarcodeValue);
            var bitmap = ToBitmap(Matrix);
            Source = ImageSource.FromStream(() => new MemoryStream(bitmap));
        }

        /// <summary>
        /// A 24-bit BMP file of the matrix: dark modules black, the rest white.
        /// </summary>
        private static byte[] ToBitmap(BitMatrix matrix)
        {
            var stride = (matrix.Width * 3 + 3) & ~3;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(54 + stride * matrix.Height);
                writer.Write(0);
                writer.Write(54);
                writer.Write(40);
                writer.Write(matrix.Width);
                writer.Write(matrix.Height);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(stride * matrix.Height);
                writer.Write(2835);
                writer.Write(2835);
                writer.Write(0);
                writer.Write(0);
                // BMP rows run from the bottom up.
                for (var y = matrix.Height - 1; y >= 0; y--)
                {
                    var row = new byte[stride];
                    for (var x = 0; x < matrix.Width; x++)
                    {
                        if (!matrix[x, y])
                        {
                            row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = 255;
                        }
                    }
                    writer.Write(row);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
