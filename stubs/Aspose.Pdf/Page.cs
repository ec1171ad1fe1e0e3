// Replacement for the paid Aspose.PDF package: one page, parsed by PdfPig when first read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Pdf.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Annotations;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Graphics.Operations;

namespace Aspose.Pdf
{
    public class Page : IDisposable
    {
        private UglyToad.PdfPig.Content.Page parsed;

        internal Page(PdfDocument source, int number)
        {
            Source = source;
            Number = number;
        }

        internal PdfDocument Source { get; }
        internal int Number { get; }

        private UglyToad.PdfPig.Content.Page Parsed => parsed ?? (parsed = Source.GetPage(Number));

        public Resources Resources => new Resources(Parsed.GetImages().Select(i => new XImage(i)).ToList());

        /// <summary>
        /// The page content's operations in order.
        /// </summary>
        public List<Operator> Contents => Parsed.Operations.Select(o => new Operator(o.Operator, ColorOf(o))).ToList();

        public List<Annotation> Annotations => Parsed.GetAnnotations().ToList();

        public void Accept(TextAbsorber absorber)
        {
            absorber.Text = Parsed.Text;
        }

        /// <summary>
        /// Drops the parsed page; it is parsed again when read after this.
        /// </summary>
        public void Dispose()
        {
            parsed = null;
        }

        private static double[] ColorOf(IGraphicsStateOperation operation)
        {
            switch (operation)
            {
                case SetNonStrokeColorDeviceGray c: return new[] { c.Gray };
                case SetStrokeColorDeviceGray c: return new[] { c.Gray };
                case SetNonStrokeColorDeviceRgb c: return new[] { c.R, c.G, c.B };
                case SetStrokeColorDeviceRgb c: return new[] { c.R, c.G, c.B };
                case SetNonStrokeColorDeviceCmyk c: return new[] { c.C, c.M, c.Y, c.K };
                case SetStrokeColorDeviceCmyk c: return new[] { c.C, c.M, c.Y, c.K };
                default: return new double[0];
            }
        }
    }

    /// <summary>
    /// A content operation: its PDF operator (such as "rg") and, for the device gray, RGB and CMYK
    /// colour operators, the colour it sets; other operations have no colour.
    /// </summary>
    public class Operator
    {
        internal Operator(string name, double[] color)
        {
            Name = name;
            Color = color;
        }

        public string Name { get; }
        public double[] Color { get; }
    }

    public class Resources
    {
        internal Resources(List<XImage> images)
        {
            Images = images;
        }

        public List<XImage> Images { get; }
    }

    public class XImage
    {
        private readonly IPdfImage image;

        internal XImage(IPdfImage image)
        {
            this.image = image;
        }

        /// <summary>
        /// Writes the image as PNG; an image PdfPig cannot decode to PNG (such as JPEG) is written
        /// as its stored bytes, which System.Drawing reads for JPEG.
        /// </summary>
        public void Save(Stream stream)
        {
            byte[] bytes = image.TryGetPng(out byte[] png) ? png : image.RawBytes.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
