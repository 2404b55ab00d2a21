// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a signature field with a header. There is
// no finger to draw with here: "Accept" signs with a plain PNG stroke of SignatureWidth x SignatureHeight
// (ImageBytes), "Clear" empties it and raises SignatureCleared.
using System;
using System.IO;
using System.IO.Compression;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class SignaturePad : PrimaryControlBase
    {
        public static readonly BindableProperty ImageBytesProperty = BindableProperty.Create(
            nameof(ImageBytes), typeof(byte[]), typeof(SignaturePad), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SignaturePad)b).ShowState());

        public static readonly BindableProperty AcceptButtonBGColorProperty = BindableProperty.Create(
            nameof(AcceptButtonBGColor), typeof(Color), typeof(SignaturePad), Color.Default);

        public static readonly BindableProperty SignatureHeightProperty = BindableProperty.Create(
            nameof(SignatureHeight), typeof(double), typeof(SignaturePad), 90d);

        public static readonly BindableProperty SignatureWidthProperty = BindableProperty.Create(
            nameof(SignatureWidth), typeof(double), typeof(SignaturePad), 320d);

        private readonly Label _State = new Label();

        public event EventHandler SignatureCleared;

        public SignaturePad()
        {
            var accept = new Button { Text = "Accept" };
            accept.SetBinding(BackgroundColorProperty, new Binding(nameof(AcceptButtonBGColor), source: this));
            accept.Clicked += (s, e) => ImageBytes = StrokePng((int)SignatureWidth, (int)SignatureHeight);
            var clear = new Button { Text = "Clear" };
            clear.Clicked += (s, e) =>
            {
                ImageBytes = null;
                SignatureCleared?.Invoke(this, EventArgs.Empty);
            };
            SetBody(_State);
            SetBody(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { accept, clear } });
            ShowState();
        }

        public byte[] ImageBytes
        {
            get => (byte[])GetValue(ImageBytesProperty);
            set => SetValue(ImageBytesProperty, value);
        }

        public Color AcceptButtonBGColor
        {
            get => (Color)GetValue(AcceptButtonBGColorProperty);
            set => SetValue(AcceptButtonBGColorProperty, value);
        }

        public double SignatureHeight
        {
            get => (double)GetValue(SignatureHeightProperty);
            set => SetValue(SignatureHeightProperty, value);
        }

        public double SignatureWidth
        {
            get => (double)GetValue(SignatureWidthProperty);
            set => SetValue(SignatureWidthProperty, value);
        }

        private void ShowState()
        {
            _State.Text = ImageBytes == null || ImageBytes.Length == 0 ? "(not signed)" : "(signed)";
        }

        /// <summary>A greyscale PNG: white, with a black line across the middle.</summary>
        private static byte[] StrokePng(int width, int height)
        {
            width = Math.Max(width, 1);
            height = Math.Max(height, 1);
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                    raw.WriteByte((byte)(y == height / 2 ? 0 : 255));
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            WriteChunk(png, "IHDR", header);
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                raw.WriteTo(zlib);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            var length = new byte[4];
            WriteInt(length, 0, data.Length);
            png.Write(length, 0, 4);
            png.Write(typeBytes, 0, 4);
            png.Write(data, 0, data.Length);
            var crc = new byte[4];
            WriteInt(crc, 0, (int)Crc(typeBytes, data));
            png.Write(crc, 0, 4);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc(byte[] type, byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var part in new[] { type, data })
                foreach (var b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
