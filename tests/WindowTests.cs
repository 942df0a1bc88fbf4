using System;
using System.Drawing;
using System.Reflection;
using SphericalHarmonicsTest;
using Xunit;

public class WindowTests
{
    static T Field<T>(TestWindow w, string name)
    {
        return (T)typeof(TestWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);
    }

    // Counts the grey (shaded, not black or white) and the red (negative lobe) pixels of a frame.
    static int[] GreyAndRed(Bitmap b)
    {
        int[] count = new int[2];
        for (int x = 0; x < b.Width; x += 2)
            for (int y = 0; y < b.Height; y += 2)
            {
                Color c = b.GetPixel(x, y);
                if (c.R == c.G && c.G == c.B && c.R > 0 && c.R < 255) count[0]++;
                else if (c.R > c.G && c.G == c.B) count[1]++;
            }
        return count;
    }

    [Fact]
    public void Window_StartsOnShadedY32WithRedLobes()
    {
        using (TestWindow w = new TestWindow())
        {
            w.Show();
            int[] count = GreyAndRed(Field<Bitmap[]>(w, "bm")[0]);
            Assert.True(count[0] > 2000 && count[1] > 2000);
        }
    }
}
