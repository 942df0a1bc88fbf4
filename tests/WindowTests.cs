/*
 * Drives the harmonic plotting window under a virtual display and reaches its private fields and
 * handlers through reflection. Each test opens the window, changes inputs or clicks controls, and
 * then counts shaded, red and blue pixels in the stored animation frames. Timer ticks, scroll and
 * mouse handlers are invoked directly so that animation state can be checked step by step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SpecialFunctions;
using SphericalHarmonicsTest;
using Xunit;

// The window is shown under the Xvfb display; its private members are reached by reflection.
public class WindowTests
{
    static FieldInfo F(string name)
    {
        // The lookup returns null for an unknown name, so a renamed field surfaces as a
        // NullReferenceException.
        return typeof(TestWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
    }

    static T Field<T>(TestWindow w, string name)
    {
        return (T)F(name).GetValue(w);
    }

    static void Call(TestWindow w, string name, params object[] args)
    {
        // The handlers are invoked with whatever sender and event arguments the test passes,
        // including nulls.
        typeof(TestWindow).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, args);
    }

    // Opens the window as Main does, with 20 steps for the plot its Load handler draws.
    static TestWindow Open()
    {
        TestWindow w = new TestWindow();
        // The steps are set before Show, because the Load handler draws the first plot from them.
        Field<TextBox>(w, "StepTheta").Text = "20";
        Field<TextBox>(w, "StepPhi").Text = "20";
        w.Show();
        return w;
    }

    static Bitmap Frame(TestWindow w, int n)
    {
        return Field<Bitmap[]>(w, "bm")[n];
    }

    // Counts the grey (shaded, not black or white), red (negative) and blue (imaginary) pixels.
    static int[] Colours(Bitmap b)
    {
        int[] count = new int[3];
        for (int x = 0; x < b.Width; x += 2)
            for (int y = 0; y < b.Height; y += 2)
            {
                Color c = b.GetPixel(x, y);
                // Only every second pixel in each direction is sampled, so the counts are about a
                // quarter of the true pixel totals; pure black and white are left out of the grey
                // count.
                if (c.R == c.G && c.G == c.B && c.R > 0 && c.R < 255) count[0]++;
                else if (c.R > c.G && c.G == c.B) count[1]++;
                else if (c.B > c.R && c.R == c.G) count[2]++;
            }
        return count;
    }

    [Fact]
    public void Window_StartsOnShadedY32WithRedLobes()
    {
        using (TestWindow w = new TestWindow())
        {
            // This test skips Open, so the first plot uses the window's default steps.
            w.Show();
            int[] count = Colours(Frame(w, 0));
            Assert.True(count[0] > 2000 && count[1] > 2000);
        }
    }

    [Fact]
    public void PlotY_EachChoice()
    {
        using (TestWindow w = Open())
        {
            Button plot = Field<Button>(w, "PLot");
            int others = 0, thread = Thread.CurrentThread.ManagedThreadId;
            // Counts repaints raised off the test thread; the plot must do all its drawing on the
            // UI thread, so this count has to stay at 0.
            Field<PictureBox>(w, "Graph").Invalidated += (s, e) => { if (Thread.CurrentThread.ManagedThreadId != thread) others++; };
            // This choice should bring out blue pixels, the colour counted as imaginary.
            Field<RadioButton>(w, "radioButton2").Checked = true;
            plot.PerformClick();
            Assert.True(Colours(Frame(w, 0))[2] > 1000);
            Assert.Equal(0, others);
            // The click turns the axes off, and this plot choice then yields a single shaded
            // frame.
            Field<MenuItem>(w, "ShowAxisItem").PerformClick();
            Field<RadioButton>(w, "radioButton3").Checked = true;
            plot.PerformClick();
            Assert.Equal(1, Field<int>(w, "frames"));
            Assert.True(Colours(Frame(w, 0))[0] > 1000);
            Field<RadioButton>(w, "radioButton1").Checked = true;
            // In wire-frame mode, little grey is left but the red lobes still show; frame 5 must
            // exist.
            Field<MenuItem>(w, "WireFrame").Checked = true;
            plot.PerformClick();
            int[] count = Colours(Frame(w, 5));
            Assert.True(count[0] < 100 && count[1] > 100);
        }
    }

    [Fact]
    public void EnterInTheLBox_PlotsTheTypedY()
    {
        using (TestWindow w = Open())
        {
            Bitmap before = Frame(w, 0);
            TextBox l = Field<TextBox>(w, "l");
            l.Text = "4";
            // 0x0102 is WM_CHAR, and 13 is the carriage-return key code.
            Message enter = Message.Create(l.Handle, 0x0102, (IntPtr)13, IntPtr.Zero);
            object[] args = { enter };
            typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(l, args);
            // A new plot replaces the frame bitmap, so the first frame is no longer the same
            // object.
            Assert.NotSame(before, Frame(w, 0));
        }
    }

    [Fact]
    public void WireFrameToggle_RebuildsFramesThenReplotsShaded()
    {
        using (TestWindow w = Open())
        {
            // With the timer stopped, the animation only advances when the test calls the tick
            // handler.
            Field<System.Timers.Timer>(w, "timer1").Enabled = false;
            MenuItem wire = Field<MenuItem>(w, "WireFrame");
            wire.PerformClick();
            // Wire-frame mode hides the opacity box.
            Assert.False(Field<TextBox>(w, "Opacity").Visible);
            for (int i = 0; i < 5; i++)
                Call(w, "timer1_Elapsed", null, null);
            int[] count = Colours(Frame(w, Field<int>(w, "CurrentAnimationStep")));
            Assert.True(count[0] < 100 && count[1] > 100);
            // Clicking again returns to shaded mode: the opacity box comes back and frame 0 is
            // grey again.
            wire.PerformClick();
            Assert.True(Field<TextBox>(w, "Opacity").Visible);
            Assert.True(Colours(Frame(w, 0))[0] > 1000);
        }
    }

    [Fact]
    public void PlotY_NegativeMWithoutAxes()
    {
        using (TestWindow w = Open())
        {
            Field<MenuItem>(w, "ShowAxisItem").PerformClick();
            Field<TextBox>(w, "m").Text = "-3";
            Field<Button>(w, "PLot").PerformClick();
            // With the axes off and m = −3, the plot stores 21 frames, and the last one shows red
            // lobes.
            Assert.Equal(21, Field<int>(w, "frames"));
            Assert.True(Colours(Frame(w, 20))[1] > 1000);
        }
    }

    [Fact]
    public void InputChecks()
    {
        using (TestWindow w = Open())
        {
            Field<TextBox>(w, "l").Text = "2";
            // An order above the degree is cut back to the degree.
            Field<TextBox>(w, "m").Text = "3";
            Assert.Equal("2", Field<TextBox>(w, "m").Text);
            Field<TextBox>(w, "Zoom").Text = "x";
            // Input that is not a number turns the zoom box red.
            Assert.Equal(Color.Red, Field<TextBox>(w, "Zoom").ForeColor);
            Field<TextBox>(w, "Opacity").Text = "150";
            // Opacity above 100 is clamped to 100, which maps to an alpha of 255.
            Assert.Equal("100", Field<TextBox>(w, "Opacity").Text);
            Assert.Equal(255, Field<int>(w, "alpha"));
            Field<TextBox>(w, "Opacity").Text = "-";
            // A lone minus sign leaves alpha unchanged.
            Assert.Equal(255, Field<int>(w, "alpha"));
        }
    }

    [Fact]
    public void Animation_TimerSingleFrameAndDrag()
    {
        using (TestWindow w = Open())
        {
            Field<System.Timers.Timer>(w, "timer1").Enabled = false;
            // A pending step of 31 moves the current frame to 31 on the next tick, and the pending
            // step goes back to 0.
            F("AnimationStep").SetValue(w, 31);
            Call(w, "timer1_Elapsed", null, null);
            Assert.Equal(31, Field<int>(w, "CurrentAnimationStep"));
            Assert.Equal(0, Field<int>(w, "AnimationStep"));
            HScrollBar speed = Field<HScrollBar>(w, "hScrollBar2");
            speed.Value = speed.Minimum;
            Call(w, "hScrollBar2_Scroll", speed, new ScrollEventArgs(ScrollEventType.First, speed.Minimum));
            Button back = Field<Button>(w, "button1"), forth = Field<Button>(w, "button2");
            // The frame index wraps over 0..31: back goes from 31 to 0 and then to 1, and forth
            // goes from 1 to 0 and then to 31.
            back.PerformClick();
            Assert.Equal(0, Field<int>(w, "CurrentAnimationStep"));
            back.PerformClick();
            Assert.Equal(1, Field<int>(w, "CurrentAnimationStep"));
            forth.PerformClick();
            Assert.Equal(0, Field<int>(w, "CurrentAnimationStep"));
            forth.PerformClick();
            Assert.Equal(31, Field<int>(w, "CurrentAnimationStep"));
            Assert.Same(Frame(w, 31), Field<PictureBox>(w, "Graph").Image);
            // A left-button drag of +5 pixels moves the frame from 31 to 29, and −5 moves it from
            // 29 to 30.
            Call(w, "Graph_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 5, 0, 0));
            Assert.Equal(29, Field<int>(w, "CurrentAnimationStep"));
            Call(w, "Graph_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, -5, 0, 0));
            Assert.Equal(30, Field<int>(w, "CurrentAnimationStep"));
        }
    }

    [Fact]
    public void Stop_EndsThePlotEarly()
    {
        using (TestWindow w = Open())
        {
            ProgressBar step = Field<ProgressBar>(w, "progressBar1");
            step.Value = 0;
            Button stop = Field<Button>(w, "StopButton");
            // Waits up to 60 s for the progress bar to move, then posts the Stop click to the UI
            // thread, where it runs while the plot is still going.
            Task.Run(() =>
            {
                for (DateTime end = DateTime.Now.AddSeconds(60); step.Value < 1 && DateTime.Now < end;)
                    Thread.Sleep(1);
                w.BeginInvoke((MethodInvoker)stop.PerformClick);
            });
            // 79 steps per angle make the plot slow enough for the Stop click to arrive partway
            // through.
            Field<TextBox>(w, "StepTheta").Text = "79";
            Field<TextBox>(w, "StepPhi").Text = "79";
            Field<Button>(w, "PLot").PerformClick();
            int frames = Field<int>(w, "frames");
            Assert.True(Field<bool>(w, "GeneralBreak"));
            Assert.InRange(frames, 1, 31);
            // A Stop posted before the next plot ends that plot after its first frame.
            w.BeginInvoke((MethodInvoker)stop.PerformClick);
            Field<Button>(w, "PLot").PerformClick();
            Assert.Equal(1, Field<int>(w, "frames"));
            // A timer tick after an early stop must complete without error.
            Call(w, "timer1_Elapsed", null, null);
        }
    }

    [Fact]
    public void World_PointsFromFileAndPlaneOnRightClick()
    {
        string path = Path.GetTempFileName();
        using (TestWindow w = Open())
        {
            string rows = "";
            foreach (string y in new[] { "-0.3000", "+0.0000", "+0.3000" })
                foreach (string x in new[] { "-0.3000", "+0.0000", "+0.3000" })
                    rows += x + "," + y + ",+0.1000\r\n";
            File.WriteAllText(path, rows);
            Surface s = new Surface(path, false);
            s.Closed = false;
            // The loaded surface is put in place of the window's own form before Redraw is
            // clicked.
            F("srfr").SetValue(w, s);
            Field<Button>(w, "Redraw").PerformClick();
            int[] count = Colours(Frame(w, 0));
            // This scene gives grey shading but no red.
            Assert.True(count[0] > 500 && count[1] == 0);
            int len = Field<SpaceForm[]>(w, "spArray").Length;
            // A right click on the graph appends one plane to the scene, which adds more grey
            // shading.
            Call(w, "Graph_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 350, 250, 0));
            Assert.Equal(len + 1, Field<SpaceForm[]>(w, "spArray").Length);
            Assert.True(Colours(Frame(w, 0))[0] > count[0]);
        }
        File.Delete(path);
    }

    [Fact]
    public void PlotY_ShowsSavedImageWhileRecalculateIsOff()
    {
        // The file name matches the Y(3,2) plot the window opens with.
        string path = Path.Combine(Environment.CurrentDirectory, "Y32.tiff");
        try
        {
            using (Bitmap b = new Bitmap(10, 10))
                b.Save(path, System.Drawing.Imaging.ImageFormat.Tiff);
            using (TestWindow w = Open())
            {
                Field<Button>(w, "PLot").PerformClick();
                // The saved 10×10 image is shown in place of a fresh plot.
                Assert.True(Field<bool>(w, "useTiff"));
                Assert.Equal(10, Frame(w, 0).Width);
            }
        }
        finally { File.Delete(path); }
    }
}
