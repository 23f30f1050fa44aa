/*
 * Tests DiagramGDI without showing it: fitting the view to added series, printing onto any
 * Graphics at an offset, and painting a chart built in code through DrawToBitmap. The view
 * rectangle is private, so the tests read it by reflection from the worldRect field.
 */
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
            // x spans 1 to 5 across both series, so the view starts at 1 and is 4 wide, with no
            // margin on x.
            Assert.AreEqual(1f, w.X, 1e-4);
            Assert.AreEqual(4f, w.Width, 1e-4);
            // 10..50 with 5 % of the range added on each side
            Assert.AreEqual(8f, w.Y, 1e-4);
            // The range is 40 and 5 % of it is 2: Y = 10 − 2 = 8 and the height is 40 + 4 = 44.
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
                // More than 500 non-white pixels shows that the chart was drawn onto the bitmap.
                Assert.Greater(drawn, 500);
            }

            // On a page at 100,100 of 400 x 200 the plot's frame is the page's middle 80 %: its
            // right edge stands at 460, from 120 to 280.
            using (Bitmap b = new Bitmap(600, 400))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    d.Print(g, 100, 100, 400, 200);
                }
                int edge = 0;
                // Samples y from 125 to 274, inside 120..280, so an unbroken vertical edge gives
                // exactly 150 non-white pixels.
                for (int y = 125; y < 275; y++)
                    if (b.GetPixel(460, y).ToArgb() != Color.White.ToArgb()) edge++;
                Assert.AreEqual(150, edge);
            }
        }

        [Test]
        public void AChartMadeInCodePaintsWithoutColoursSet()
        {
            DiagramGDI.DiagramGDI d = new DiagramGDI.DiagramGDI();
            // A control that is never shown needs an explicit Size; the colour properties stay at
            // their defaults.
            d.Size = new Size(300, 200);
            d.AddPoint(10, 50);
            d.AddPoint(20, 80);
            using (Bitmap b = new Bitmap(300, 200))
            {
                d.DrawToBitmap(b, new Rectangle(0, 0, 300, 200));
                // If the frame takes the same middle 80 % as Print, x 30 is its left edge while
                // (5, 5) lies outside it, so differing colours show that both the background and
                // the frame were painted.
                Assert.AreNotEqual(b.GetPixel(5, 5).ToArgb(), b.GetPixel(30, 100).ToArgb(), "the frame on the background");
            }
        }
    }
}
