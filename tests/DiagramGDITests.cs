using System;
using System.Drawing;
using System.Reflection;
using NUnit.Framework;

namespace Briberen.Tests
{
    [TestFixture]
    public class DiagramGDITests
    {
        static RectangleF World(DiagramGDI.DiagramGDI d)
        {
            return (RectangleF)typeof(DiagramGDI.DiagramGDI).GetField("worldRect",
                BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d);
        }

        [Test]
        public void AddSeriesThenAutoSizeFitsTheViewToThePoints()
        {
            DiagramGDI.DiagramGDI d = new DiagramGDI.DiagramGDI();
            d.AddSeries(new[] { new PointF(1, 10), new PointF(2, 30) });
            d.AddSeries(new float[] { 3, 5 }, new float[] { 50, 20 });
            d.AutoSize();

            RectangleF w = World(d);
            Assert.AreEqual(1f, w.X, 1e-4);
            Assert.AreEqual(4f, w.Width, 1e-4);
            // 10..50 with 5 % of the range added on each side
            Assert.AreEqual(8f, w.Y, 1e-4);
            Assert.AreEqual(44f, w.Height, 1e-4);
        }

        [Test]
        public void PrintDrawsTheChartOntoAnyGraphics()
        {
            DiagramGDI.DiagramGDI d = new DiagramGDI.DiagramGDI();
            d.AddSeries(new float[] { 0, 50, 100 }, new float[] { 0, 80, 20 });
            using (Bitmap b = new Bitmap(400, 300))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    d.Print(g, 0, 0, 400, 300);
                }
                int drawn = 0;
                for (int x = 0; x < b.Width; x++)
                    for (int y = 0; y < b.Height; y++)
                        if (b.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) drawn++;
                Assert.Greater(drawn, 500);
            }
        }
    }
}
