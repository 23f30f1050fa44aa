/*
 * Checks ASTMDyna.GetNominals: for 5, 9 or 19 points it gives percent-of-full-scale steps that
 * rise to 100 and mirror back down, and for 7 it gives an empty array.
 */
using System;
using NUnit.Framework;

namespace Briberen.Tests
{
    [TestFixture]
    public class ASTMDynaTests
    {
        [Test]
        public void GetNominalsRiseToFullScaleAndFallBack()
        {
            ASTMDyna dyna = new ASTMDyna(null);
            Assert.AreEqual(new[] { 10, 50, 100, 50, 10 }, dyna.GetNominals(5));
            Assert.AreEqual(new[] { 10, 20, 50, 80, 100, 80, 50, 20, 10 }, dyna.GetNominals(9));
            int[] n19 = dyna.GetNominals(19);
            Assert.AreEqual(19, n19.Length);
            Assert.AreEqual(100, n19[9]);
            // For 19 points the rising half is 10, 20 … 90, and the rest mirrors it around index
            // 9.
            for (int i = 0; i < 9; i++)
                Assert.AreEqual((i + 1) * 10, n19[i]);
            for (int i = 0; i < 19; i++)
                Assert.AreEqual(n19[i], n19[18 - i]);
            Assert.AreEqual(0, dyna.GetNominals(7).Length);
        }
    }
}
