/*
 * Computes the spherical harmonic Y for the l and m typed into the form, samples it on a theta/phi
 * grid into Surface objects, and renders up to 32 animation frames by rotating a Projection about
 * the vertical axis, keeping each frame's bitmap in bm and its projection in pj. PLot_Click drives
 * a run: it either loads a cached multi-page TIFF named by Fname or calls FillSurface and then
 * PlotWireFrame or PlotSolid for each frame. A Timers.Timer later cycles the stored frames through
 * SelectBitmap. Plot methods share the field grph, which each one sets for the bitmap it is
 * drawing, and Plot_XY, Plot_Axis and PlotSphSolid draw through it. Menu items load point files or
 * TIFFs, add surfaces and planes to spArray, and save frames. TestWindow_Load must create the
 * pens, needRefresh and Sph before the first plot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using SpecialFunctions;
using System.Timers;
using System.Drawing.Imaging;

namespace SphericalHarmonicsTest
{
	/// <summary>
	/// Test Windows Form for spherical harmonics class library
	/// </summary>
	public class TestWindow:Form
	{
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label7;
		private Label label8;
		private TextBox l;
		private TextBox m;
		private Button PLot;
		private PictureBox Graph;
		private Label label13;
		private TextBox StepPhi;
		private TextBox StepTheta;
		/// <summary>
		/// Graphics of the bitmap being drawn; each plot method sets it in a using block, so
		/// drawing helpers may only be called from inside one.
		/// </summary>
		private Graphics grph;
		/// <summary>
		/// Indexed by brush number: 0 black and 1 red for the real curve, 2 blue and 3 magenta for
		/// the imaginary curve, as created in TestWindow_Load.
		/// </summary>
		private Pen [] CurvePen;
		/// <summary>
		/// Last drawn point of each polyline, indexed by brush/2, so pens 0 and 1 share slot 0 and
		/// pens 2 and 3 share slot 1.
		/// </summary>
		private float [] xg0, yg0;
		private Label label15;
		private TextBox Zoom;
		private System.Timers.Timer timer1;
		private HScrollBar hScrollBar1;
		private ProgressBar progressBar1;
		private Label SpeedLabel;
		private GroupBox groupBox1;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private RadioButton radioButton3;
		private Label SingleFrameLabel;
		private HScrollBar hScrollBar2;
		private Label label10;
		private Label phiLabel;
		private TextBox Opacity;
		private Label OpacityLabel;
		private Label PercentLabel;
		private Button StopButton;
		private Label label5;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private MenuItem menuItem4;
		private MenuItem WireFrame;
		private MenuItem Recalculate;
		private MenuItem ShowSign;
		private MenuItem SaveToTiff;
		private MenuItem ShowConstruction;
		private MenuItem ShowAxisItem;
		private Button Redraw;
		private MenuItem SaveMultiImageAs;
		private MenuItem menuItem3;
		private MenuItem AddPointsTo3D;
		private MenuItem SaveCurrentFrame;
		private MenuItem LoadToCurrent;
		private Button button1;
		private Button button2;
		private Pen AxisPen;
		/// <summary>
		/// One flag per frame slot; a plot method clears its frame's flag, and SelectBitmap sets
		/// all of them after the projection angle is scrolled.
		/// </summary>
		private bool [] needRefresh;




		/// <summary>
		/// Getting a instance of spherical harmonics object.
		/// </summary>
		private SphericalHarmonics Sph;
		private Container components = null;
		/// <summary>
		/// Number of frames in the current animation; the bm and pj arrays have 32 slots, and
		/// SelectBitmap reduces indexes modulo 32.
		/// </summary>
		private int frames = 32;
		private bool useTiff = false;
		private FrameDimension dimTiff;

		Bitmap [] bm = new Bitmap[32];
		Projection [] pj = new Projection[32];
		/// <summary>
		/// Fixed en-US culture so numbers are parsed and formatted the same way whatever the system
		/// locale.
		/// </summary>
		CultureInfo nfi = new CultureInfo ("en-US");
		/// <summary>
		/// Index of the next frame the timer shows; CurrentAnimationStep holds the one on screen.
		/// </summary>
		int AnimationStep = 0;
		/// <summary>
		/// Set by Stop or by a new plot to end a frame loop that pumps messages with DoEvents.
		/// </summary>
		bool GeneralBreak = false;
		/// <summary>
		/// srfr holds the real part or modulus; srfi is built only in the real-and-imaginary mode
		/// and holds the larger of the two components.
		/// </summary>
		Surface srfr, srfi;
    /// <summary>
    /// Grid size of srfr, read by PlotWireFrame; it must match srfr, so every method that replaces
    /// srfr resets it.
    /// </summary>
    int imax;
    int jmax;
    /// <summary>
    /// Forms drawn in solid and multi-surface modes; PlotSphSolid rewrites slot 0 with the current
    /// harmonic surface before each step.
    /// </summary>
    SpaceForm []spArray;

		/// <summary>
		/// Azimuth range covered by a solid animation; PLot_Click shrinks it when the shape repeats
		/// sooner than a full turn.
		/// </summary>
		double period = Math.PI*2.0;
		/// <summary>
		/// True while PlotSolid runs, so hScrollBar1_Scroll does not schedule a redraw of frames in
		/// the middle of rendering.
		/// </summary>
		bool plotting = false;
		bool SingleFrame =false;
		int CurrentAnimationStep = 0;
		/// <summary>
		/// Redraw countdown: -1 is idle, a scroll of the projection angle sets 4, and SelectBitmap
		/// counts down and marks all frames stale at 0.
		/// </summary>
		int scrolled =-1;
		/// <summary>
		/// Fill opacity from 0 to 255 given to every surface; textBox1_TextChanged converts the
		/// Opacity percentage into it.
		/// </summary>
		int alpha = 200;
		/// <summary>
		/// Mouse x at the last frame change while dragging, used to tell the drag direction.
		/// </summary>
		int lastX;

		#region MisCellaneous

		/// <summary>
		/// Getting a TestWindow form object
		/// </summary>
		public TestWindow()
		{
			// Only the designer layout runs here; pens, buffers and the harmonics object are
			// created later in TestWindow_Load.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up 
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Intializes the form layout
		/// </summary>
		private void InitializeComponent()
		{
			System.Configuration.AppSettingsReader configurationAppSettings = 
				new System.Configuration.AppSettingsReader();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TestWindow));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.l = new System.Windows.Forms.TextBox();
			this.m = new System.Windows.Forms.TextBox();
			this.PLot = new System.Windows.Forms.Button();
			this.Graph = new System.Windows.Forms.PictureBox();
			this.label13 = new System.Windows.Forms.Label();
			this.StepTheta = new System.Windows.Forms.TextBox();
			this.StepPhi = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.Zoom = new System.Windows.Forms.TextBox();
			this.timer1 = new System.Timers.Timer();
			this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SpeedLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.SingleFrameLabel = new System.Windows.Forms.Label();
			this.hScrollBar2 = new System.Windows.Forms.HScrollBar();
			this.phiLabel = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.OpacityLabel = new System.Windows.Forms.Label();
			this.Opacity = new System.Windows.Forms.TextBox();
			this.PercentLabel = new System.Windows.Forms.Label();
			this.StopButton = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.AddPointsTo3D = new System.Windows.Forms.MenuItem();
			this.SaveToTiff = new System.Windows.Forms.MenuItem();
			this.SaveMultiImageAs = new System.Windows.Forms.MenuItem();
			this.SaveCurrentFrame = new System.Windows.Forms.MenuItem();
			this.LoadToCurrent = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.WireFrame = new System.Windows.Forms.MenuItem();
			this.Recalculate = new System.Windows.Forms.MenuItem();
			this.ShowSign = new System.Windows.Forms.MenuItem();
			this.ShowConstruction = new System.Windows.Forms.MenuItem();
			this.ShowAxisItem = new System.Windows.Forms.MenuItem();
			this.Redraw = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			// label1
			//
			this.label1.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(24, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "Y";
			//
			// label2
			//
			this.label2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(32, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(16, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "m";
			//
			// label3
			//
			this.label3.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(32, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(16, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "l";
			//
			// label4
			//
			this.label4.Font = new System.Drawing.Font("Symbol", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.label4.Location = new System.Drawing.Point(48, 32);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 32);
			this.label4.TabIndex = 3;
			this.label4.Text = "(q,f)";
			//
			// label7
			//
			this.label7.Font = new System.Drawing.Font("Symbol", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.label7.Location = new System.Drawing.Point(152, 32);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(24, 24);
			this.label7.TabIndex = 6;
			this.label7.Text = "q";
			//
			// label8
			//
			this.label8.Font = new System.Drawing.Font("Symbol", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.label8.Location = new System.Drawing.Point(208, 32);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(24, 32);
			this.label8.TabIndex = 7;
			this.label8.Text = "f";
			//
			// l
			//
			this.l.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.l.Location = new System.Drawing.Point(48, 56);
			this.l.Name = "l";
			this.l.Size = new System.Drawing.Size(24, 23);
			this.l.TabIndex = 9;
			this.l.Text = "3";
			this.l.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.l.TextChanged += new System.EventHandler(this.l_TextChanged);
			//
			// m
			//
			this.m.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.m.Location = new System.Drawing.Point(48, 16);
			this.m.Name = "m";
			this.m.Size = new System.Drawing.Size(24, 23);
			this.m.TabIndex = 10;
			this.m.Text = "2";
			this.m.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.m.TextChanged += new System.EventHandler(this.m_TextChanged);
			//
			// PLot
			//
			this.PLot.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.PLot.Location = new System.Drawing.Point(96, 8);
			this.PLot.Name = "PLot";
			this.PLot.Size = new System.Drawing.Size(64, 24);
			this.PLot.TabIndex = 18;
			this.PLot.Text = "&Plot Y";
			this.PLot.Click += new System.EventHandler(this.PLot_Click);
			//
			// Graph
			//
			this.Graph.BackColor = System.Drawing.Color.White;
			this.Graph.Cursor = System.Windows.Forms.Cursors.NoMoveHoriz;
			this.Graph.Location = new System.Drawing.Point(0, 104);
			this.Graph.Name = "Graph";
			this.Graph.Size = new System.Drawing.Size(600, 600);
			this.Graph.TabIndex = 19;
			this.Graph.TabStop = false;
			this.Graph.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Graph_MouseUp);
			this.Graph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Graph_MouseMove);
			this.Graph.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Graph_MouseDown);
			//
			// label13
			//
			this.label13.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label13.Location = new System.Drawing.Point(104, 40);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(56, 24);
			this.label13.TabIndex = 20;
			this.label13.Text = "Steps";
			//
			// StepTheta
			//
			this.StepTheta.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.StepTheta.Location = new System.Drawing.Point(168, 40);
			this.StepTheta.Name = "StepTheta";
			this.StepTheta.Size = new System.Drawing.Size(32, 23);
			this.StepTheta.TabIndex = 22;
			this.StepTheta.Text = "79";
			this.StepTheta.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			// StepPhi
			//
			this.StepPhi.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.StepPhi.Location = new System.Drawing.Point(224, 40);
			this.StepPhi.Name = "StepPhi";
			this.StepPhi.Size = new System.Drawing.Size(32, 23);
			this.StepPhi.TabIndex = 23;
			this.StepPhi.Text = "79";
			this.StepPhi.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			// label15
			//
			this.label15.Font = new System.Drawing.Font("Arial", 9.75F);
			this.label15.Location = new System.Drawing.Point(264, 32);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(72, 24);
			this.label15.TabIndex = 24;
			this.label15.Text = "Zoom";
			//
			// Zoom
			//
			this.Zoom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.Zoom.ForeColor = System.Drawing.Color.Black;
			this.Zoom.Location = new System.Drawing.Point(320, 32);
			this.Zoom.Name = "Zoom";
			this.Zoom.Size = new System.Drawing.Size(24, 23);
			this.Zoom.TabIndex = 25;
			this.Zoom.Text = "1";
			this.Zoom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Zoom.TextChanged += new System.EventHandler(this.Zoom_TextChanged);
			//
			// timer1
			//
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			//
			// hScrollBar1
			//
			this.hScrollBar1.Location = new System.Drawing.Point(368, 8);
			this.hScrollBar1.Maximum = 110;
			this.hScrollBar1.Minimum = 1;
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.Size = new System.Drawing.Size(88, 16);
			this.hScrollBar1.TabIndex = 26;
			this.hScrollBar1.Value = 66;
			this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
			//
			// progressBar1
			//
			this.progressBar1.Location = new System.Drawing.Point(368, 72);
			this.progressBar1.Maximum = 32;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(88, 16);
			this.progressBar1.Step = 32;
			this.progressBar1.TabIndex = 27;
			this.progressBar1.Visible = false;
			//
			// SpeedLabel
			//
			this.SpeedLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.SpeedLabel.Location = new System.Drawing.Point(384, 72);
			this.SpeedLabel.Name = "SpeedLabel";
			this.SpeedLabel.Size = new System.Drawing.Size(56, 16);
			this.SpeedLabel.TabIndex = 28;
			this.SpeedLabel.Text = "Speed";
			this.SpeedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.SpeedLabel.Visible = false;
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.radioButton3);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Location = new System.Drawing.Point(464, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(120, 88);
			this.groupBox1.TabIndex = 29;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Plot choice";
			//
			// radioButton3
			//
			this.radioButton3.Location = new System.Drawing.Point(16, 64);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new System.Drawing.Size(88, 16);
			this.radioButton3.TabIndex = 2;
			this.radioButton3.Text = "Modulus";
			//
			// radioButton2
			//
			this.radioButton2.Location = new System.Drawing.Point(16, 40);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new System.Drawing.Size(64, 16);
			this.radioButton2.TabIndex = 1;
			this.radioButton2.Text = "Real &&";
			//
			// radioButton1
			//
			this.radioButton1.Location = new System.Drawing.Point(16, 16);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new System.Drawing.Size(96, 16);
			this.radioButton1.TabIndex = 0;
			this.radioButton1.Text = "Real Part";
			//
			// label5
			//
			this.label5.ForeColor = System.Drawing.Color.Blue;
			this.label5.Location = new System.Drawing.Point(80, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(32, 16);
			this.label5.TabIndex = 44;
			this.label5.Text = "Img";
			//
			// SingleFrameLabel
			//
			this.SingleFrameLabel.Location = new System.Drawing.Point(368, 24);
			this.SingleFrameLabel.Name = "SingleFrameLabel";
			this.SingleFrameLabel.Size = new System.Drawing.Size(88, 32);
			this.SingleFrameLabel.TabIndex = 30;
			this.SingleFrameLabel.Text = "Single frame v";
			this.SingleFrameLabel.Visible = false;
			//
			// hScrollBar2
			//
			this.hScrollBar2.Location = new System.Drawing.Point(368, 56);
			this.hScrollBar2.Maximum = -10;
			this.hScrollBar2.Minimum = -300;
			this.hScrollBar2.Name = "hScrollBar2";
			this.hScrollBar2.Size = new System.Drawing.Size(88, 16);
			this.hScrollBar2.TabIndex = 31;
			this.hScrollBar2.Value = -100;
			this.hScrollBar2.Visible = false;
			this.hScrollBar2.ValueChanged += new System.EventHandler(this.hScrollBar2_ValueChanged);
			this.hScrollBar2.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar2_Scroll);
			//
			// phiLabel
			//
			this.phiLabel.Font = new System.Drawing.Font("Symbol", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
			this.phiLabel.Location = new System.Drawing.Point(368, 72);
			this.phiLabel.Name = "phiLabel";
			this.phiLabel.Size = new System.Drawing.Size(16, 16);
			this.phiLabel.TabIndex = 33;
			this.phiLabel.Text = "f";
			this.phiLabel.Visible = false;
			//
			// label10
			//
			this.label10.Location = new System.Drawing.Point(264, 8);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(96, 16);
			this.label10.TabIndex = 34;
			this.label10.Text = "Projection ang.";
			//
			// OpacityLabel
			//
			this.OpacityLabel.Location = new System.Drawing.Point(256, 64);
			this.OpacityLabel.Name = "OpacityLabel";
			this.OpacityLabel.Size = new System.Drawing.Size(56, 16);
			this.OpacityLabel.TabIndex = 38;
			this.OpacityLabel.Text = "Opacity";
			//
			// Opacity
			//
			this.Opacity.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.Opacity.Location = new System.Drawing.Point(312, 64);
			this.Opacity.Name = "Opacity";
			this.Opacity.Size = new System.Drawing.Size(32, 23);
			this.Opacity.TabIndex = 39;
			this.Opacity.Text = "70";
			this.Opacity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Opacity.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			//
			// PercentLabel
			//
			this.PercentLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
			this.PercentLabel.Location = new System.Drawing.Point(344, 64);
			this.PercentLabel.Name = "PercentLabel";
			this.PercentLabel.Size = new System.Drawing.Size(32, 24);
			this.PercentLabel.TabIndex = 40;
			this.PercentLabel.Text = "%";
			//
			// StopButton
			//
			this.StopButton.Location = new System.Drawing.Point(392, 40);
			this.StopButton.Name = "StopButton";
			this.StopButton.Size = new System.Drawing.Size(48, 24);
			this.StopButton.TabIndex = 42;
			this.StopButton.Text = "Stop";
			this.StopButton.Visible = false;
			this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
			//
			// mainMenu1
			//
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				  this.menuItem1,
																				  this.menuItem4});
			//
			// menuItem1
			//
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem3,
																					   this.menuItem2,
																					   this.AddPointsTo3D,
																					   this.SaveToTiff,
																					   this.SaveMultiImageAs,
																					   this.SaveCurrentFrame,
																					   this.LoadToCurrent});
			this.menuItem1.Text = "Files";
			//
			// menuItem3
			//
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "Load Tiff";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			//
			// menuItem2
			//
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Load Points to 3D";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			//
			// AddPointsTo3D
			//
			this.AddPointsTo3D.Index = 2;
			this.AddPointsTo3D.Text = "Add Points to 3D World";
			this.AddPointsTo3D.Click += new System.EventHandler(this.AddPointsTo3D_Click);
			//
			// SaveToTiff
			//
			this.SaveToTiff.Enabled = false;
			this.SaveToTiff.Index = 3;
			this.SaveToTiff.Text = "Save To TIff";
			this.SaveToTiff.Click += new System.EventHandler(this.SaveGif_Click);
			//
			// SaveMultiImageAs
			//
			this.SaveMultiImageAs.Index = 4;
			this.SaveMultiImageAs.Text = "Save Multi-image As";
			this.SaveMultiImageAs.Click += new System.EventHandler(this.SaveMultiImageAs_Click);
			//
			// SaveCurrentFrame
			//
			this.SaveCurrentFrame.Index = 5;
			this.SaveCurrentFrame.Text = "Save Current Frame";
			this.SaveCurrentFrame.Click += new System.EventHandler(this.SaveCurrentFrame_Click);
			//
			// LoadToCurrent
			//
			this.LoadToCurrent.Index = 6;
			this.LoadToCurrent.Text = "Load to Current Frame";
			this.LoadToCurrent.Click += new System.EventHandler(this.LoadToCurrent_Click);
			//
			// menuItem4
			//
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.WireFrame,
																					   this.Recalculate,
																					   this.ShowSign,
																					   this.ShowConstruction,
																					   this.ShowAxisItem});
			this.menuItem4.Text = "Options";
			//
			// WireFrame
			//
			this.WireFrame.Checked = ((bool)(configurationAppSettings.GetValue("WireFrame.Checked", typeof(bool))));
			this.WireFrame.Enabled = ((bool)(configurationAppSettings.GetValue("WireFrame.Enabled", typeof(bool))));
			this.WireFrame.Index = 0;
			this.WireFrame.Text = "Wire Frame";
			this.WireFrame.Click += new System.EventHandler(this.WireFrame_Click);
			//
			// Recalculate
			//
			this.Recalculate.Checked = ((bool)(configurationAppSettings.GetValue("Recalculate.Checked", typeof(bool))));
			this.Recalculate.Enabled = ((bool)(configurationAppSettings.GetValue("Recalculate.Enabled", typeof(bool))));
			this.Recalculate.Index = 1;
			this.Recalculate.Text = "Recalculate";
			this.Recalculate.Click += new System.EventHandler(this.Recalculate_Click);
			//
			// ShowSign
			//
			this.ShowSign.Checked = ((bool)(configurationAppSettings.GetValue("ShowSign.Checked", typeof(bool))));
			this.ShowSign.Enabled = ((bool)(configurationAppSettings.GetValue("ShowSign.Enabled", typeof(bool))));
			this.ShowSign.Index = 2;
			this.ShowSign.Text = "Add red hue to negative values";
			this.ShowSign.Click += new System.EventHandler(this.ShowSign_Click);
			//
			// ShowConstruction
			//
			this.ShowConstruction.Index = 3;
			this.ShowConstruction.Text = "Show construction";
			this.ShowConstruction.Click += new System.EventHandler(this.ShowConstruction_Click);
			//
			// ShowAxisItem
			//
			this.ShowAxisItem.Checked = true;
			this.ShowAxisItem.Index = 4;
			this.ShowAxisItem.Text = "Show Coordinate Axis";
			this.ShowAxisItem.Click += new System.EventHandler(this.ShowAxisItem_Click);
			//
			// Redraw
			//
			this.Redraw.Location = new System.Drawing.Point(96, 64);
			this.Redraw.Name = "Redraw";
			this.Redraw.Size = new System.Drawing.Size(64, 24);
			this.Redraw.TabIndex = 43;
			this.Redraw.Text = "Redraw";
			this.Redraw.Click += new System.EventHandler(this.Redraw_Click);
			//
			// button1
			//
			this.button1.Location = new System.Drawing.Point(370, 56);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(17, 16);
			this.button1.TabIndex = 44;
			this.button1.Text = "<";
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			//
			// button2
			//
			this.button2.Location = new System.Drawing.Point(440, 56);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(17, 16);
			this.button2.TabIndex = 45;
			this.button2.Text = ">";
			this.button2.Visible = false;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			//
			// TestWindow
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(592, 701);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.Redraw);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.StopButton);
			this.Controls.Add(this.Opacity);
			this.Controls.Add(this.OpacityLabel);
			this.Controls.Add(this.StepTheta);
			this.Controls.Add(this.l);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.hScrollBar2);
			this.Controls.Add(this.Zoom);
			this.Controls.Add(this.hScrollBar1);
			this.Controls.Add(this.StepPhi);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.phiLabel);
			this.Controls.Add(this.SingleFrameLabel);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.SpeedLabel);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.Graph);
			this.Controls.Add(this.PLot);
			this.Controls.Add(this.m);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.PercentLabel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "TestWindow";
			this.Text = "Spherical Harmonics Test";
			this.Resize += new System.EventHandler(this.TestWindow_Resize);
			this.KeyPreview = true;
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TestWindow_KeyPress);
			this.Load += new System.EventHandler(this.TestWindow_Load);
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Entry point for the program
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Application.Run blocks until the window closes, and Load then starts the first plot.
			Application.Run(new TestWindow());
		}
		#endregion

		#region Graphics

		/// <summary>
		/// Building the filename using the selected harmonic
		/// </summary>
		private string Fname()
		{
			string str;
			// The pattern joins l and m with no separator plus a mode suffix: l=3, m=2 gives
			// Y32.tiff for the real part, Y32_i.tiff for real and imaginary, and Y32_m.tiff for
			// the modulus.
			if (radioButton1.Checked)
				str = string.Format(nfi, @"Y{0}{1}.tiff", Int32.Parse(l.Text, nfi), Int32.Parse(m.Text, nfi));
			else if (radioButton2.Checked)
				str = string.Format(nfi, @"Y{0}{1}_i.tiff", Int32.Parse(l.Text, nfi), Int32.Parse(m.Text, nfi));
			else
				str = string.Format(nfi, @"Y{0}{1}_m.tiff", Int32.Parse(l.Text, nfi), Int32.Parse(m.Text, nfi));
			return str;
		}

		/// <summary>
		/// Starts a full plot: it resets the animation state, reuses a saved TIFF if one is allowed
		/// and present, or else computes the surface and renders every frame, then restores the
		/// controls and restarts the timer.
		/// </summary>
		private void PLot_Click(object sender, System.EventArgs e)
		{
			scrolled = -1;
			// Flags any frame loop that is running, which sees the flag at its next DoEvents and
			// exits; the flag is cleared again just before this plot's own loop.
			GeneralBreak = true;
      SaveToTiff.Enabled = false;
			progressBar1.Visible = true;
			StopButton.Visible = true;
			// Frame 0 is drawn first, so the timer's first tick moves to frame 1.
			if (!SingleFrame)
				AnimationStep = 1;
			string str = Fname();
			int mopt = Math.Abs(Int32.Parse(m.Text, NumberStyles.Integer, nfi));
      // The modulus and any m=0 harmonic do not change under rotation about the z axis, so one
      // frame is enough.
      if (radioButton3.Checked || mopt == 0) 
				frames = 1;
			else
				frames = 32;
			// With Recalculate unchecked, a TIFF written earlier by SaveGif_Click under the same
			// name is played back instead of recomputing; the frame count comes from its page
			// count.
			if (!Recalculate.Checked)
			{
				//
				// Dos intentos ¿es un archivo válido?
				//
				try 
				{
					// The Bitmap constructor throws when the file is missing or unreadable, and
					// the catch below then falls through to computing.
					bm[0] = new Bitmap(str);
					if (bm[0].RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
					{
						useTiff = true;
						dimTiff = new FrameDimension(bm[0].FrameDimensionsList[0]);
						frames = bm[0].GetFrameCount(dimTiff);
						hScrollBar2.Visible = true;
						SpeedLabel.Visible = true;
						phiLabel.Visible = true;
						SingleFrameLabel.Visible = true;
						progressBar1.Visible = false;
						StopButton.Visible = false;
						if (!SingleFrame)
							timer1.Enabled = true;
						return;
					}
					else
						useTiff = false;
				} 
				catch (Exception)
				{
					//
					// Si pasa error se calcula el sph.
					//
					useTiff = false;
				}
			}
			else
				useTiff = false;
			hScrollBar2.Visible = false;
			SpeedLabel.Visible = false;
			phiLabel.Visible = false;
			SingleFrameLabel.Visible = false;
			if (!SingleFrame)
        timer1.Enabled = false;
      // Reads the step counts, l and m from the text boxes and rebuilds srfr, srfi and spArray
      // before any frame is drawn.
      FillSurface();
      GeneralBreak = false;
      
			if (WireFrame.Checked)
			{
        progressBar1.Maximum = frames;
        if (SingleFrame)
          PlotWireFrame(CurrentAnimationStep);
        else
				  for (int n = 0; n < frames; n++)
				  {
					  progressBar1.Value = n;
            PlotWireFrame(n);
					  Application.DoEvents();
            if (GeneralBreak)
            {
              // Stopping cuts frames to the count already drawn, so the animation cycles only
              // through finished bitmaps. A stop within frame 0 keeps that one frame.
              frames = Math.Max(n, 1);
              break;
            }
					  
				  }
			}
			else
			{
				// Solid mode sets the period to match the shape's rotational symmetry. With the
				// axes shown the picture only repeats after a full turn, so 32 frames cover 2π.
				if (ShowAxisItem.Checked)
				{
				  period = 2.0*Math.PI;
				  frames = 32;
				}
          else if (radioButton3.Checked || mopt == 0)
            frames = 1;
				  else
				  {
					  // Without sign colours |Re Y| repeats every π/m; with them and m>1 it
					  // repeats every 2π/m. For m=4 without sign the period is π/4 with 32/4=8
					  // frames; for m=3 with sign it is 2π/3 with 64/3=21 frames after integer
					  // division.
					  int k = (mopt > 1 && ShowSign.Checked) ? 2 : 1;
					  period = k*Math.PI/mopt;
					  frames = (32*k)/mopt;
				  }
				  progressBar1.Maximum = frames;
          if (SingleFrame)
            PlotSolid(CurrentAnimationStep);
          else
				    for (int n = 0; n < frames; n++)
				    {
					    progressBar1.Value = n;
					    PlotSolid(n);
					    Application.DoEvents();
              if (GeneralBreak)
              {
                frames = Math.Max(n, 1);
                break;
              }
					  
				    }
			}
			SaveToTiff.Enabled = true;
			hScrollBar2.Visible = true;
			SpeedLabel.Visible = true;
			phiLabel.Visible = true;
			SingleFrameLabel.Visible = true;
			progressBar1.Visible = false;
			StopButton.Visible = false;
			if (!SingleFrame)
				timer1.Enabled = true;
		}

		/// <summary>
		/// Maps projected world units to pixels for frame n: the origin is the centre of Graph and
		/// the scale is 1.5 times the zoom times half the size. For a 600×600 area and zoom 1 the
		/// origin is (300,300) and ScaleX is 450.
		/// </summary>
		private void SetScales(int n)
		{
			try
			{
				if (Zoom.Text.Length == 0)
					return;
				float mag = (Single.Parse(Zoom.Text, nfi))*1.5f;
				pj[n].OriginX = Graph.Width / 2;
				pj[n].OriginY = Graph.Height / 2;
				pj[n].ScaleX = mag * (pj[n].OriginX);
				// Negative so that positive world y points up on screen, where pixel y grows
				// downward.
				pj[n].ScaleY = -1.0 * mag * (pj[n].OriginY);
				Zoom.ForeColor = Color.Black;
			}
			catch (FormatException)
			{
				// A bad zoom leaves the previous scales in pj[n] and shows the text in red.
				Zoom.ForeColor = Color.Red;
			}
			catch (OverflowException)
			{
				Zoom.ForeColor = Color.Red;
			}
		}


		/// <summary>
		/// Draws the coordinate axes to half a world unit with a letter just past each tip. The x
		/// and y axes are left out for the modulus or m=0, whose single frame shows only the z
		/// axis.
		/// </summary>
		private void Plot_Axis(int n)
		{
			Font fnt = new Font("Arial", 16);
			SolidBrush br = new SolidBrush(Color.Black);
      
			//
			// Hay que poner el flag de cero para comprobar los casos en los que el estatemnet siguiente sea falso.
			//
			float xcenter = (float)pj[n].ProjectionX(0.0, 0.0, 0.0);
			float ycenter = (float)pj[n].ProjectionY(0.0, 0.0, 0.0);
      
			int mopt = Int32.Parse(m.Text, NumberStyles.Integer, nfi);
			if (!radioButton3.Checked && mopt != 0)
			{
        grph.DrawLine(
					AxisPen,
					xcenter,
					ycenter,
					(float)pj[n].ProjectionX(0.5, 0.0, 0.0), 
					(float)pj[n].ProjectionY(0.5, 0.0, 0.0)
					);
				grph.DrawString("x", fnt, br,
					(float)pj[n].ProjectionX(0.55f, 0.0, 0.05f), 
					(float)pj[n].ProjectionY(0.55f, 0.0, 0.05f)
					);
				grph.DrawLine(
					AxisPen,
					xcenter,
					ycenter,
					(float)pj[n].ProjectionX(0.0, 0.5, 0.0), 
					(float)pj[n].ProjectionY(0.0, 0.5, 0.0)
					);
				grph.DrawString("y", fnt, br,
					(float)pj[n].ProjectionX(0.0, 0.55f, 0.05f), 
					(float)pj[n].ProjectionY(0.0, 0.55f, 0.05f)
					);
			}
			grph.DrawLine(
				AxisPen,
				xcenter,
				ycenter,
				(float)pj[n].ProjectionX(0.0, 0.0, 0.5), 
				(float)pj[n].ProjectionY(0.0, 0.0, 0.5)
				);
			grph.DrawString("z", fnt, br,
				(float)pj[n].ProjectionX(0.0, 0.0, 0.55f), 
				(float)pj[n].ProjectionY(0.0, 0.0, 0.55f)
				);
			fnt.Dispose();
			br.Dispose();
		}

		/// <summary>
		/// Extends one polyline: when firstPoint is set it only records the start, and otherwise it
		/// draws from the stored previous point of the slot brush/2 to (x, y).
		/// </summary>
		private void Plot_XY(float x, float y, int brush, bool firstPoint)
		{
			try
			{
				if (!firstPoint)
				grph.DrawLine(CurvePen[brush], xg0[brush/2], yg0[brush/2], x, y);
				xg0[brush/2] = x;
				yg0[brush/2] = y;
			}
			catch
			{
				throw;
			}
		}



		/// <summary>
		/// Wireframe render of every form in spArray, each with its own grid size, used by
		/// PlotWorld when extra surfaces or planes are loaded. The axes are not drawn.
		/// </summary>
		private void PlotArrayWireFrame(int n)
		{
      // The local constant hides the period field, so wireframe frames always spread over a full
      // turn: with 32 frames, frame 8 sits at phi = π/2.
      const double period = 2.0 * Math.PI;
      int i,j;
      double dphi = (period/frames);
			double phi = dphi * n;
			// Tilt of the view from the projection-angle scroll bar: the default value 66 gives
			// 0.33π, about 59 degrees.
			double direction = Math.PI * hScrollBar1.Value / 200;
			// The old bitmap of this slot is disposed before it is replaced, because Graph may
			// still hold it.
			if (bm[n] != null)
				bm[n].Dispose();
			bm[n] = new Bitmap(Graph.Width, Graph.Height);
			pj[n] = new Projection(phi, direction);
			SetScales(n);
			SolidBrush br = new SolidBrush(Color.White);
			using (grph = Graphics.FromImage(bm[n]))
			{
				grph.FillRectangle(br, 0, 0, Graph.Width, Graph.Height); 
				Graph.Image = bm[n];

        if (spArray == null)
           spArray = new SpaceForm[1];
        for (int h = 0; h < spArray.Length; h++)
        {
          imax = spArray[h].Dim1;
          jmax = spArray[h].Dim2;
          // Two passes draw the mesh: first a polyline along j for each i, then one along i for
          // each j. Passing firstPoint true at the start of each line keeps it from joining the
          // previous one.
          for (i = 0; i < imax; i++)
          {

            Plot_Sph(spArray[h], i, 0, n, true);
            for (j = 1; j < jmax; j++)
            {
              Plot_Sph(spArray[h], i, j, n, false);
            }
            if (ShowConstruction.Checked)
              Graph.Refresh();
          }
          for (j = 0; j < jmax; j++)
          {

            Plot_Sph(spArray[h], 0, j, n, true);
            for (i = 1; i < imax; i++)
            {
              Plot_Sph(spArray[h], i, j, n, false);
            }
            if (ShowConstruction.Checked)
              Graph.Refresh();
          }
          Graph.Refresh();
        }
			}
      needRefresh[n] = false;
		}

		/// <summary>
		/// Wireframe render of srfr alone for frame n; imax and jmax must describe srfr. The axes
		/// are drawn first so that the mesh covers them.
		/// </summary>
		private void PlotWireFrame(int n)
		{
      const double period = 2.0 * Math.PI;
      int i,j;
      double dphi = (period/frames);
			double phi = dphi * n;
			double direction = Math.PI * hScrollBar1.Value / 200;
			if (bm[n] != null)
				bm[n].Dispose();
			bm[n] = new Bitmap(Graph.Width, Graph.Height);
			pj[n] = new Projection(phi, direction);
			SetScales(n);
			SolidBrush br = new SolidBrush(Color.White);
			using (grph = Graphics.FromImage(bm[n]))
			{
				grph.FillRectangle(br, 0, 0, Graph.Width, Graph.Height); 
        if (ShowAxisItem.Checked)
				  Plot_Axis(n);
        // Graph shows the bitmap while it is drawn, so Show construction can refresh after each
        // grid line and reveal the progress.
        Graph.Image = bm[n];

			    for (i = 0; i < imax; i++)
			    {

				    Plot_Sph(srfr, i, 0, n, true);
				    for (j = 1; j < jmax; j++)
				    {
					    Plot_Sph(srfr, i, j, n, false);
				    }
            if (ShowConstruction.Checked)
              Graph.Refresh();
			    }
			    for (j = 0; j < jmax; j++)
			    {

				    Plot_Sph(srfr, 0, j, n, true);
				    for (i = 1; i < imax; i++)
				    {
					    Plot_Sph(srfr, i, j, n, false);
				    }
            if (ShowConstruction.Checked)
              Graph.Refresh();
			    }
          Graph.Refresh();
			}
      needRefresh[n] = false;
		}

    /// <summary>
    /// Draws one shaded frame. plotting is set while it runs.
    /// </summary>
    private void PlotSolid(int n)
    {
      // Drawing runs on this thread, the only one that may touch the controls and grph, and it
      // pumps messages every 100 tiles, so the Stop button can set GeneralBreak during a long
      // solid render.
			plotting = true;
      // Uses the period chosen by PLot_Click or PlotWorld; with a period of π and 32 frames each
      // frame turns π/32 more than the one before.
      double dphi = period/frames;
			double phi = dphi * n;
			double direction = Math.PI * hScrollBar1.Value / 200;
			if (bm[n] != null)
				bm[n].Dispose();
			bm[n] = new Bitmap(Graph.Width, Graph.Height);
			pj[n] = new Projection(phi, direction);
			SetScales(n);
			SolidBrush br = new SolidBrush(Color.White);
			using (grph = Graphics.FromImage(bm[n]))
			{
				grph.FillRectangle(br, 0, 0, Graph.Width, Graph.Height); 
        // The first call starts the projection's traversal of spArray; later calls go on drawing
        // one element each until one returns false.
        PlotSphSolid(n, true);
        if (ShowConstruction.Checked)
          Graph.Image = bm[n];
        for (int i = 0; ;i ++)
        {
          // A tile that throws is skipped and drawing goes on, unless a stop was asked for.
          try
          {
            if (!PlotSphSolid(n, false))
              break;
            if (GeneralBreak)
              break;
            if (ShowConstruction.Checked && (i%100) == 0)
              Graph.Refresh();
            if ((i%100) == 0)
              Application.DoEvents();
          }
          catch (Exception)
          {
            if (GeneralBreak)
              break;
          }
        }                        
        // Without construction display the bitmap is shown only once the whole frame is done.
        if (!ShowConstruction.Checked)
          Graph.Image = bm[n];
        Graph.Refresh();
			}
      needRefresh[n] = false;
		  plotting = false;
    }
    

		/// <summary>
		/// Samples Y(l, m) on an imax by jmax grid into srfr, and also into srfi in the
		/// real-and-imaginary mode. In the inner loop the variable named theta steps by
		/// 2π/(imax-1), so its first and last samples meet at 0 and 2π. In the outer loop phi steps
		/// by π/(jmax-1) from 0 to π. With the default 79 steps these are 2π/78 and π/78.
		/// </summary>
		private void FillSurface()
		{

			double phi, theta;
			int j,i;
			imax = Int32.Parse(StepPhi.Text, NumberStyles.Integer, nfi);
			j = 0;
			jmax = Int32.Parse(StepTheta.Text, NumberStyles.Integer, nfi);
			srfr = new Surface(imax, jmax);
      srfr.Alpha = alpha;
			if (radioButton2.Checked)
      {
        srfi = new Surface(imax, jmax,true);
        srfi.Alpha = alpha;
      }

			double dph = (2.0 *Math.PI)/(imax-1);
			double dth = Math.PI/(jmax-1);
			Complex r = new Complex();

			int l = Int32.Parse(this.l.Text, NumberStyles.Integer, nfi), m = Int32.Parse(this.m.Text, NumberStyles.Integer, nfi);
			double modulus = 0;
      double                        img= 0;
			phi = 0;
			for (j = 0; j < jmax; j++)
			{
					theta = 0;
					for (i = 0; i < imax; i++)
					{
						r= Sph.Y(l, m, phi, theta);
            Vector vec;

						// Modulus mode stores |Y| as the radius. Real mode stores |Re Y| and sets
						// Flag 1 where Re Y is negative, which the red hue option uses.
						if (radioButton3.Checked)
						{
							vec = new Vector(phi, theta, r.Modulus(), true);
              srfr.SetPoint(i, j, vec);
						}
						else if (radioButton1.Checked)
						{
							vec = new Vector(phi, theta, Math.Abs(r.R), true);
              vec.Flag = (r.R < 0.0) ? (byte) 1: (byte)0;					
							srfr.SetPoint(i,j,vec);
						}
						else
						{
							// Real-and-imaginary mode stores the real part in srfr, and in srfi
							// the larger of |Re| and |Im| with the sign flag of that larger
							// component. The extra byte in SetPoint is 1 when the imaginary part
							// wins. For Re=-0.2 and Im=0.3 this gives radius 0.3, flag 0 and extra
							// byte 1.
							modulus = Math.Abs(r.R);
							vec = new Vector(phi, theta, Math.Abs(r.R), true);				
              vec.Flag = (r.R < 0.0) ? (byte) 1: (byte)0;					
							srfr.SetPoint(i,j,vec);
							img = Math.Abs(r.I);
							Vector ivec = new Vector(phi, theta, (modulus >= img) ? modulus : img, true);
							//
							// Flags
							// F0 = 1? Positivo : negativo;
							// F1 = 1? Img > abs(Real? negativo)
							//
							ivec.Flag = (modulus >= img) ? (byte)((r.R < 0.0) ? 1: 0): (byte)((r.I < 0.0) ? 1: 0);					
							srfi.SetPoint(i, j, ivec, (byte)((modulus >= img) ? 0: 1));
						}
						theta += dph;
					}

				phi += dth;
				
			}
      // AddAxis builds the array of forms drawn in solid mode from whichever surface is shown.
      if (radioButton2.Checked)
        spArray = srfi.AddAxis();
      else
        spArray = srfr.AddAxis();
		}


    /// <summary>
    /// Draws one grid point of a wireframe polyline. In the real-and-imaginary mode the srfi point
    /// at the same index is drawn first with pen 2, or pen 3 when negative and signs are on. Then
    /// the real point goes with pen 0 or 1. The two curves use separate last-point slots, so they
    /// never join.
    /// </summary>
    private void Plot_Sph(SpaceForm sfr, int i, int j, int n, bool firstPoint)
    {
      Vector wPoint, wPointI;
			Complex point = new Complex();
      int brush = 0;
      try
			{
        wPoint = sfr.GetPoint(i, j);
        if (!radioButton2.Checked)
				{
					point = pj[n].XY(wPoint);
				}
        else if (radioButton2.Checked)
        {
					wPointI = srfi.GetPoint(i, j);
					point = pj[n].XY(wPointI);
					brush = ((wPointI.Flag & 1) != 0 && ShowSign.Checked) ? 3 : 2;
					Plot_XY((float)point.R, (float)point.I, brush, firstPoint);
					point = pj[n].XY(wPoint);
				}
        if ((wPoint.Flag & 1) != 0 && ShowSign.Checked)
					brush = 1;
				else 
					brush = 0;
				Plot_XY((float)point.R , (float)point.I , brush, firstPoint);
      }
      catch
      {
        throw;
      }

    }


    /// <summary>
    /// Draws the next element of the solid traversal for frame n. It returns false when the
    /// traversal is over, and true otherwise, including when a tile cannot be projected and is
    /// skipped. SfType picks the drawing: 2 is a shaded quadrilateral, 0 a one-pixel point and
    /// anything else a line. Points and lines appear only while the axes are shown.
    /// </summary>
    private bool PlotSphSolid(int n, bool firstPoint)
    {
      Vector[] wPoint= new Vector[4];
			Complex[] pbase = new Complex[4];
			PointF[] point = new PointF[4];
      double luz = 0;
      byte idx = 0;
      int spIndx = 0;
      try 
      {
        //
        // Paralelegramo, para continuar irse al else.
        //
        if (!radioButton2.Checked)
				{
          // Slot 0 is pointed at the current surface each step, so spArray must already exist, as
          // FillSurface or a loader leaves it.
          spArray[0] = srfr;
          if (firstPoint)
          {
            if (!pj[n].GetFirstWorldPoint(spArray, ref wPoint, ref spIndx ))
              return false;
          }
          else
            if (!pj[n].GetNextWorldPoint(spArray, ref wPoint, ref spIndx))
              return false;
          switch (spArray[spIndx].SfType)
          {
            case 2:
              if (!( pj[n].TileProyection(256.0, ref luz,wPoint, ref pbase)))
					      return true;
              for (int i = 0; i < 4; i++)
              {
                point[i].X = (float)pbase[i].R;
                point[i].Y = (float)pbase[i].I;              
              }
              // The light value cast to a byte is the grey level; with signs on, a negative tile
              // keeps only the red channel.
              idx = (byte)luz;
              SolidBrush br;
              if ( (wPoint[0].Flag & 1) == 0 || !ShowSign.Checked)
                br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, idx, idx, idx));
              else
                br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, idx, 0, 0));
              grph.FillPolygon(br, point);
              br.Dispose();
              break;
            case 0:
              pbase[0] = pj[n].XY(wPoint[0]);
              if (!ShowAxisItem.Checked)
                break;
              grph.DrawRectangle(CurvePen[0], (float)pbase[0].R , 
                                              (float)pbase[0].I, 1 ,  1);
              break;
            case 1:
            default:
               //
                // Lineas
                //
                pbase[0] = pj[n].XY(wPoint[0]);
                pbase[1] = pj[n].XY(wPoint[1]);
              if (!ShowAxisItem.Checked)
                break;
                grph.DrawLine(AxisPen,
                              (float)pbase[0].R , (float)pbase[0].I,
                              (float)pbase[1].R , (float)pbase[1].I);
              break;

          }
				}
				else
				{
          // The traversal also reports which component a tile belongs to. For 0 it is drawn grey,
          // or red when negative; for 1 blue, or magenta when negative; any other value is drawn
          // black.
          byte ifx = 0;
          spArray[0] = srfi;
          if (firstPoint)
          {
            if (!pj[n].GetFirstWorldPoint(spArray, ref wPoint, ref ifx, ref spIndx))
              return false;
          }
          else
            if (!pj[n].GetNextWorldPoint(spArray, ref wPoint, ref ifx, ref spIndx))
              return false;
          switch( spArray[spIndx].SfType)
          {
            case 2 :// Surface
              if (!( pj[n].TileProyection(256.0, ref luz, wPoint, ref pbase)))
					      return true;
              for (int i = 0; i < 4; i++)
              {
                point[i].X = (float)pbase[i].R;
                point[i].Y = (float)pbase[i].I;              
              }
              idx = (byte)luz;
              SolidBrush br;
              switch (ifx)
              {
                case 0:
                  if (wPoint[0].Flag == 0 || !ShowSign.Checked)
                    br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, idx, idx, idx));
                  else
                    br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, idx, 0, 0));
                  break;
                case 1:
                  if (wPoint[0].Flag == 0 || !ShowSign.Checked)
                    br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, 0, 0, idx));
                  else
                    br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, idx, 0, idx));
                  break;
                default:
                  br = new SolidBrush(Color.FromArgb(spArray[spIndx].Alpha, 0, 0, 0));
                  break;
              }
              grph.FillPolygon(br, point);              
              br.Dispose();
              break;
            case 0:// Punto
              pbase[0] =  pj[n].XY(wPoint[0]);
              if (ShowAxisItem.Checked)
                grph.DrawRectangle(CurvePen[0], (float)pbase[0].R , 
                  (float)pbase[0].I, 1 ,  1);
              break;
            case 1: // Line  
              
            default:
              //
              // Lineas
              //
              pbase[0] = pj[n].XY(wPoint[0]);
              pbase[1] = pj[n].XY(wPoint[1]);
              if (ShowAxisItem.Checked)
                grph.DrawLine(AxisPen,
                  (float)pbase[0].R , (float)pbase[0].I,
                  (float)pbase[1].R , (float)pbase[1].I);
              break;
        
          }
        }
       

        return true;
      }
      catch
      {
        throw;
      }

    }

		/// <summary>
		/// Computes Y directly for one (theta, phi) and projects it with the radius chosen by mode,
		/// instead of reading a stored surface. In the real-and-imaginary mode |Im| is drawn first
		/// with pen 1.
		/// </summary>
		private void Plot_Sph(double theta, double phi, int n, bool firstPoint)
		{
			double weight;
			Complex r = new Complex();
			Complex point = new Complex();
			try
			{
				r = Sph.Y(Int32.Parse(l.Text, NumberStyles.Integer, nfi),
							Int32.Parse(m.Text, NumberStyles.Integer, nfi),
							theta, phi);
				if (radioButton1.Checked)
					weight = Math.Abs(r.R);
				else if (radioButton2.Checked)
				{
					weight = Math.Abs(r.I);
					point = pj[n].XY(weight, theta, phi);
					Plot_XY((float)point.R , (float)point.I , 1, firstPoint);
					weight = Math.Abs(r.R);
				}
				else
					weight = r.Modulus();
				point = pj[n].XY(weight, theta, phi);
				Plot_XY((float)point.R , (float)point.I , 0, firstPoint);

			}
			catch
			{
				throw;
			}

		}
		#endregion

		#region Animation

		/// <summary>
		/// The speed bar runs from -300 to -10, so the timer interval is its negated value in
		/// milliseconds: -100 gives a frame every 100 ms. Any position above the minimum leaves
		/// single-frame mode.
		/// </summary>
		private void hScrollBar2_ValueChanged(object sender, System.EventArgs e)
		{
			if (hScrollBar2.Value > hScrollBar2.Minimum)
			{
				timer1.Interval = -hScrollBar2.Value;
				timer1.Enabled = true;
				SingleFrame = false;
				button1.Visible = false;
				button2.Visible = false;
				SpeedLabel.Text = "Speed";
			}
		}

		/// <summary>
		/// Detects activation of single frame view mode
		/// </summary>
		private void hScrollBar2_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Dragging the speed bar to its minimum stops the timer and switches to stepping
			// frames with the arrow buttons.
			if (hScrollBar2.Value <= hScrollBar2.Minimum)
			{
				timer1.Enabled = false;
				SingleFrame = true;
				SpeedLabel.Text = CurrentAnimationStep.ToString(nfi);
				button1.Visible = true;
				button2.Visible = true;
			}
		}

		/// <summary>
		/// Error checkers
		/// </summary>
		private void l_TextChanged(object sender, System.EventArgs e)
		{
			// Limits typed values: l above 25 is reset to 14, |m| above 11 to 11, and m larger
			// than l is set to l. Text that does not parse yet is ignored so partial typing is
			// allowed. Rewriting a box fires its handler again, which then sees a value in range.
			try
			{
				if (Zoom.Text.Length == 0)
					return;
				int ll = Math.Abs (Int32.Parse(l.Text, nfi)), mm = Math.Abs(Int32.Parse(m.Text, nfi));
				if (ll > 25)
				{
					ll = 14;
					l.Text = ll.ToString();
				}
				if (mm > 11)
				{
					mm = 11;
					m.Text = mm.ToString();
				}
				if (mm > ll)
					m.Text = l.Text;
					
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}

		}

		/// <summary>
		/// Error checkers
		/// </summary>
		private void m_TextChanged(object sender, System.EventArgs e)
		{
			l_TextChanged(sender, e);
		}

		/// <summary>
		/// Keyboard handler to initiate plotting process
		/// </summary>
		private void TestWindow_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// KeyPreview lets the form see Enter before the focused text box does, so Enter starts
			// a plot from any field.
			if (e.KeyChar == '\r')
				PLot_Click(sender, e);
		}

		/// <summary>
		/// Shows frame n and records it as current. With a TIFF loaded it selects that page of
		/// bm[0]. Otherwise it first runs the redraw countdown that follows a scroll of the
		/// projection angle.
		/// </summary>
		private void SelectBitmap(int n)
		{
			
			n = n % 32;
			if (useTiff)
			{
				Graph.Image = bm[0];
        try
        {
          // A page that cannot be selected cuts the cycle to the frames reached so far.
          Graph.Image.SelectActiveFrame(dimTiff, n);
        }
        catch (Exception)
        {
          frames = AnimationStep;
        }
      }
			else
			{
        // After a scroll sets 4, the calls count 4→3→2→1→0, and the fifth call marks every frame
        // stale. Each stale frame is then redrawn as a wireframe when it next comes up.
        switch (scrolled)
        {
          case 0:
            for (int i = 0; i < frames; i++)
              needRefresh[i] = true;
            scrolled = -1;
            break;
          case -1:
            break;
          default:
            scrolled--;
            break;
        }
				if (needRefresh[n])
					PlotWireFrame(n);
				Graph.Image = bm[n];
			}
			CurrentAnimationStep = n;
		}

		/// <summary>
		/// SynchronizingObject is the form, so this handler runs on the UI thread and may touch the
		/// controls. The step wraps modulo frames: with 8 frames, 7 goes to 0.
		/// </summary>
		private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			SelectBitmap(AnimationStep);
			AnimationStep = (AnimationStep + 1) % frames;
		}


		/// <summary>
		/// Force to redraw the surface with the new zoom
		/// </summary>
		private void Zoom_TextChanged(object sender, System.EventArgs e)
		{
			// Only the scales of frame 0 are updated here; the other frames take the new zoom when
			// they are next drawn.
			SetScales(0);
		}


		/// <summary>
		/// Setup plot area according to resizing
		/// </summary>
		private void TestWindow_Resize(object sender, System.EventArgs e)
		{
			// The plot area fills the client width and the height below its top edge.
			Graph.Width = this.ClientRectangle.Width;
			Graph.Height = this.ClientRectangle.Height - Graph.Top;
		}

		/// <summary>
		/// Initialize plotting pens
		/// </summary>
		private void TestWindow_Load(object sender, System.EventArgs e)
		{
			// Pens, point buffers, needRefresh and Sph must exist before PLot_Click draws.
			CurvePen = new Pen[4];
			CurvePen[0] = new Pen(Color.Black, 1.0f);
			CurvePen[1] = new Pen(Color.Red, 1.0f);
			CurvePen[2] = new Pen(Color.Blue, 1.0f);
			CurvePen[3] = new Pen(Color.Magenta, 1.0f);
			xg0 = new float[2];
			yg0 = new float[2];
			AxisPen = new Pen(Color.Black, 3.0f);
			needRefresh = new bool[32];
			Sph = new SphericalHarmonics();

			TestWindow_Resize(sender, e);
			this.radioButton1.Checked = true;
			// Frame 0 gets a projection before anything is drawn.
			pj[0] = new Projection(0.0, Math.PI/4);
			PLot_Click(sender, e);
			// Applied after the first plot, so that plot uses the initial alpha of 200 and later
			// plots use the Opacity percentage.
			textBox1_TextChanged(sender, e);
		}

		/// <summary>
		/// Auxiliar function that permits tiff writing using .NET classes and COM interfaces.
		/// Process taken from Microsoft support page.
		/// </summary>
		private System.Drawing.Imaging.ImageCodecInfo GetEncoderClsid(String format, out Guid pClsid)
		{
			// Linear search of the installed GDI+ encoders by MIME type; with no match it returns
			// null and Guid.Empty.
			System.Drawing.Imaging.ImageCodecInfo[] encoders;
			encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			for (int i = encoders.GetLength(0), j = 0; j < i; ++j)
			{
				if (encoders[j].MimeType == format)
				{
					pClsid = encoders[j].Clsid;
					return encoders[j];
				}
			}
			pClsid = Guid.Empty;
			return null;
		}

		/// <summary>
		/// Saves the animation as a tiff image in a COM compatible format
		/// </summary>
		private void SaveTiff(string fname)
		{
			// Step Zero. Create a few variables.

			Guid clsidEncoder;
			// Step One. Declare a ImageCodecInfo object: 
			System.Drawing.Imaging.EncoderParameters encoderParams =
				new System.Drawing.Imaging.EncoderParameters();


			// Step Two. Get the Guid
			System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo =
				GetEncoderClsid("image/tiff", out clsidEncoder);
			// Step Three, Part One. Declare an Encoder object: 
			System.Drawing.Imaging.Encoder myEncoder =
				System.Drawing.Imaging.Encoder.SaveFlag;
			// The MultiFrame flag on the first Save opens a multi-page file that later SaveAdd
			// calls append to.
			System.Drawing.Imaging.EncoderParameter myEncoderParameter =
				new System.Drawing.Imaging.EncoderParameter(myEncoder, (long)
				System.Drawing.Imaging.EncoderValue.MultiFrame);
			// Step Three. Part Two. You have a Parameter, and you need to have an array of them.  
			encoderParams.Param.SetValue(myEncoderParameter, 0);
			//
			// Stap 4 save the first.
			//
			bm[0].Save(fname, myImageCodecInfo, encoderParams);
			
			// Each further frame is appended as a new page; a failing page is skipped and the rest
			// are still written.
			for (int i = 1; i < frames; i++)
			{
				// Save the other frames of the Tiff.
				try
				{
					System.Drawing.Imaging.EncoderParameter myEncoderParameterFrame =
						new System.Drawing.Imaging.EncoderParameter(myEncoder, 
								(long)System.Drawing.Imaging.EncoderValue.FrameDimensionPage);
					encoderParams.Param.SetValue(myEncoderParameterFrame, 0);
					bm[0].SaveAdd(bm[i], encoderParams);
				}
				catch (Exception ex)
				{
					ex.ToString();
				}
			}
			// Flush the Save.
			System.Drawing.Imaging.EncoderParameter myEncoderParameterFlush =
				new System.Drawing.Imaging.EncoderParameter(myEncoder, 
				(long)System.Drawing.Imaging.EncoderValue.Flush);
			// The Flush flag finishes the multi-page file so that it can be read back.
			encoderParams.Param.SetValue(myEncoderParameterFlush, 0);
			bm[0].SaveAdd(encoderParams);

		}
		/// <summary>
		/// Click handler for saving the animation as a gif file. In fact is a tiff
		/// animation.
		/// </summary>
		private void SaveGif_Click(object sender, System.EventArgs e)
		{
			// Writing under the Fname name in the current directory is what lets a later
			// PLot_Click reuse this animation when Recalculate is unchecked.
			SaveTiff(Fname());
		}

		/// <summary>
		/// Forces refreshing on hScrollBar1, discarding all bitmaps
		/// </summary>
		private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// While a solid frame is rendering the scroll is ignored; otherwise it starts the
			// redraw countdown kept in scrolled.
			if (!plotting)
  			scrolled = 4;
		}
		#endregion

		#region Menu

		private void WireFrame_CheckedChanged(object sender, System.EventArgs e)
		{
			// Opacity applies only to solid rendering, so its controls are hidden in wireframe
			// mode. Turning wireframe on only schedules a redraw, while turning it off replots
			// everything in solid.
			OpacityLabel.Visible = Opacity.Visible = PercentLabel.Visible = !WireFrame.Checked;
			if (WireFrame.Checked)
        scrolled = 4;
			else
				PLot_Click(sender, e);
		}

		/// <summary>
		/// Refreshes the transparency on a solid plotter
		/// </summary>
		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			if (Opacity.Text.Length == 0)
				return;
			// The percentage is multiplied before dividing, so 70 gives 70*255/100 = 178.
			// Out-of-range input rewrites the text, which re-enters this handler once with the
			// clamped value. Text that is not a whole number, such as a lone "-", leaves alpha as
			// it is.
			int percent;
			if (!Int32.TryParse(Opacity.Text, NumberStyles.Integer, nfi, out percent))
				return;
			alpha = percent*255/100;
			if (alpha > 255) {alpha = 255; Opacity.Text = "100";}
			if (alpha < 0 ){ alpha = 0; Opacity.Text = "0";}
		}

		/// <summary>
		/// Sets the General break to exit ant loop in progress
		/// </summary>
		private void StopButton_Click(object sender, System.EventArgs e)
		{
			GeneralBreak = true;
		}

		/// <summary>
		/// Menu items do not toggle their check mark themselves, so each click handler flips it.
		/// </summary>
		private void WireFrame_Click(object sender, System.EventArgs e)
		{
			WireFrame.Checked = !WireFrame.Checked;
			WireFrame_CheckedChanged(sender, e);
		}
		private void Recalculate_Click(object sender, System.EventArgs e)
		{
			Recalculate.Checked = !Recalculate.Checked;
		}
		private void ShowSign_Click(object sender, System.EventArgs e)
		{
			ShowSign.Checked = !ShowSign.Checked;
		}

    /// <summary>
    /// Redraws the current spArray world without recomputing the harmonic, as used after loading
    /// points or adding a plane. Solid frames always cover a full turn in 32 frames. An animated
    /// wireframe uses PlotArrayWireFrame, while a single frame uses PlotWireFrame on srfr alone.
    /// </summary>
    private void PlotWorld()
    {
			scrolled = -1;
      frames = 32;
      GeneralBreak = true;
      SaveToTiff.Enabled = false;
			progressBar1.Visible = true;
			StopButton.Visible = true;
			if (!SingleFrame)
				AnimationStep = 1;
      useTiff = false;
			hScrollBar2.Visible = false;
			SpeedLabel.Visible = false;
			phiLabel.Visible = false;
			SingleFrameLabel.Visible = false;
			if (!SingleFrame)
				timer1.Enabled = false;
			GeneralBreak = false;
			if (WireFrame.Checked)
			{
        imax = srfr.Dim1;
        jmax = srfr.Dim2;
        progressBar1.Maximum = frames;
        if (SingleFrame)
          PlotWireFrame(CurrentAnimationStep);
        else
				  for (int n = 0; n < frames; n++)
				  {
					  progressBar1.Value = n;
            PlotArrayWireFrame(n);
            if (GeneralBreak)
            {
              frames = Math.Max(n, 1);
              progressBar1.Value = n;
              break;
            }
					  
				  }
			}
			else
			{
				period = 2.0*Math.PI;
				frames = 32;
				progressBar1.Maximum = frames;
        if (SingleFrame)
          PlotSolid(CurrentAnimationStep);
        else
				  for (int n = 0; n < frames; n++)
				  {
					  progressBar1.Value = n;
					  PlotSolid(n);
					  Application.DoEvents();
            if (GeneralBreak)
            {
              frames = Math.Max(n, 1);
              progressBar1.Value = n;
              break;
            }
					  
				  }
			}
			SaveToTiff.Enabled = true;
			hScrollBar2.Visible = true;
			SpeedLabel.Visible = true;
			phiLabel.Visible = true;
			SingleFrameLabel.Visible = true;
			progressBar1.Visible = false;
			StopButton.Visible = false;
			if (!SingleFrame)
				timer1.Enabled = true;
      this.grph.Dispose();
    }
    /// <summary>
    /// Replaces the harmonic surface with a point file as an open surface, rebuilds spArray with
    /// axes, and renders 32 frames like PlotWorld.
    /// </summary>
    private void menuItem2_Click(object sender, System.EventArgs e)
    {
      scrolled = -1;
      frames = 32;
      GeneralBreak = true;
      SaveToTiff.Enabled = false;
			progressBar1.Visible = true;
			StopButton.Visible = true;
			if (!SingleFrame)
				AnimationStep = 1;
      useTiff = false;
			hScrollBar2.Visible = false;
			SpeedLabel.Visible = false;
			phiLabel.Visible = false;
			SingleFrameLabel.Visible = false;
			if (!SingleFrame)
				timer1.Enabled = false;

      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "Surface point files (*.XYZ; *.SPH)|*.xyz;*.sph";
      ofd.InitialDirectory = System.Environment.CurrentDirectory;
      ofd.ShowDialog();
      string fn = ofd.FileName;
      // A cancelled dialog gives an empty file name and ends the handler here.
      if (fn.Length == 0)
        return;
      srfr = new Surface(fn, false);
      srfr.Alpha = alpha;
      srfr.Closed = false;
			GeneralBreak = false;
      spArray = srfr.AddAxis();
			if (WireFrame.Checked)
			{
        imax = srfr.Dim1;
        jmax = srfr.Dim2;
        progressBar1.Maximum = frames;
        if (SingleFrame)
          PlotWireFrame(CurrentAnimationStep);
        else
				  for (int n = 0; n < frames; n++)
				  {
					  progressBar1.Value = n;
            PlotWireFrame(n);
            if (GeneralBreak)
            {
              frames = Math.Max(n, 1);
              progressBar1.Value = n;
              break;
            }
					  
				  }
			}
			else
			{
				period = 2.0*Math.PI;
        frames = 32;
        progressBar1.Maximum = frames;
        if (SingleFrame)
          PlotSolid(CurrentAnimationStep);
        else
				  for (int n = 0; n < frames; n++)
				  {
					  progressBar1.Value = n;
					  PlotSolid(n);
					  Application.DoEvents();
            if (GeneralBreak)
            {
              frames = Math.Max(n, 1);
              progressBar1.Value = n;
              break;
            }
					  
				  }
			}
			SaveToTiff.Enabled = true;
			hScrollBar2.Visible = true;
			SpeedLabel.Visible = true;
			phiLabel.Visible = true;
			SingleFrameLabel.Visible = true;
			progressBar1.Visible = false;
			StopButton.Visible = false;
			if (!SingleFrame)
				timer1.Enabled = true;
      this.grph.Dispose();
    }
    private void ShowConstruction_Click(object sender, System.EventArgs e)
    {
		  ShowConstruction.Checked = !ShowConstruction.Checked;
    }
    /// <summary>
    /// Dragging with the left button enters single-frame mode and turns the picture one frame per
    /// mouse move: right steps back, left steps forward, both wrapping at frames.
    /// </summary>
    private void Graph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
			{
				hScrollBar2.Value = hScrollBar2.Minimum;
				SingleFrame = true;
				timer1.Enabled = false;
				button1.Visible = true;
				button2.Visible = true;

        if (e.X > lastX)
        {
          AnimationStep --; 
          if (AnimationStep < 0)
            AnimationStep = frames-1;
          lastX = e.X;
          SelectBitmap(AnimationStep);
        }
        else if (e.X < lastX)
        {
          AnimationStep ++;
          AnimationStep %= frames;
          lastX = e.X;
          SelectBitmap(AnimationStep);
        }
				SpeedLabel.Text = CurrentAnimationStep.ToString(nfi);
			}
    }

    /// <summary>
    /// A right click adds a plane through the clicked point and replots the world.
    /// </summary>
    private void Graph_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
			Graph.Cursor = Cursors.Hand;
      if (e.Button == MouseButtons.Right)
      {
        double xCoord = Math.Abs(e.X - pj[CurrentAnimationStep].OriginX);
        double yCoord = Math.Abs(e.Y - pj[CurrentAnimationStep].OriginY);
        // 16 frames per π, so 32 frames make a full turn: frame 8 gives an azimuth of
        // π(0.5+0.5)=π.
        double azimuth = Math.PI*(0.5 + CurrentAnimationStep/16.0);
        // For a click 90 px right of and 120 px above the origin with ScaleX 450: theta =
        // atan(0.75), about 0.64, and radius = 150/450, about 0.33 world units. A click level with
        // the origin divides by zero, which gives π/2.
        double theta = Math.Atan(xCoord/yCoord);
        //
        // Factor liniar por factor de escala
        //
        double radius = (Math.Sqrt(xCoord * xCoord + yCoord * yCoord)/pj[CurrentAnimationStep].ScaleX); 
        Direction d = new Direction(azimuth, theta);
        if (spArray == null)
        {
          spArray = new SpaceForm[1];
          spArray[0] = srfr;
        }
        // The new plane is appended at index len, so that slot receives the current opacity.
        int len = spArray.Length;
        ((Surface)spArray[0]).AddPlane(ref spArray, d, radius);
        spArray[len].Alpha = alpha;
        PlotWorld();

      }
    }

    private void Graph_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
			Graph.Cursor = Cursors.NoMoveHoriz;
    }

    private void ShowAxisItem_Click(object sender, System.EventArgs e)
    {
      ShowAxisItem.Checked = !ShowAxisItem.Checked;	
    }

    private void Redraw_Click(object sender, System.EventArgs e)
    {
      PlotWorld();  
    }

    private void SaveMultiImageAs_Click(object sender, System.EventArgs e)
    {
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = "Tiff files (*.tiff)|*.tiff";
      sfd.InitialDirectory = System.Environment.CurrentDirectory;
      sfd.ShowDialog();
      string fn = sfd.FileName;
      if (fn.Length == 0)
        return;
      SaveTiff(fn);

    }

    /// <summary>
    /// Loads a TIFF for playback; any other image is stored in bm[0] and nothing else changes.
    /// </summary>
    private void menuItem3_Click(object sender, System.EventArgs e)
    {
			OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "Tiff files (*.tiff)|*.tiff";
      ofd.InitialDirectory = System.Environment.CurrentDirectory;
      ofd.ShowDialog();
      string fn = ofd.FileName;
      if (fn.Length == 0)
        return;
      bm[0] = new Bitmap(fn);
      if (bm[0].RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
      {
        useTiff = true;
        dimTiff = new FrameDimension(bm[0].FrameDimensionsList[0]);
        frames = bm[0].GetFrameCount(dimTiff);
        hScrollBar2.Visible = true;
        SpeedLabel.Visible = true;
        phiLabel.Visible = true;
        SingleFrameLabel.Visible = true;
        progressBar1.Visible = false;
        StopButton.Visible = false;
        if (!SingleFrame)
          timer1.Enabled = true;
        return;
      }
    }

    /// <summary>
    /// Appends a point-file surface to the world as an open surface and replots it, keeping the
    /// forms already there.
    /// </summary>
    private void AddPointsTo3D_Click(object sender, System.EventArgs e)
    {
      scrolled = -1;
      frames = 32;
      GeneralBreak = true;
      SaveToTiff.Enabled = false;
			progressBar1.Visible = true;
			StopButton.Visible = true;
			AnimationStep = 1;
      useTiff = false;
			hScrollBar2.Visible = false;
			SpeedLabel.Visible = false;
			phiLabel.Visible = false;
			SingleFrameLabel.Visible = false;
			if (!SingleFrame)
				timer1.Enabled = false;

      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "Surface point files (*.XYZ; *.SPH)|*.xyz;*.sph";
      ofd.InitialDirectory = System.Environment.CurrentDirectory;
      ofd.ShowDialog();
      string fn = ofd.FileName;
      if (fn.Length == 0)
        return;
      // With no world yet, the new surface goes in slot 1 after the surface on screen; otherwise
      // the array is copied into one a slot longer and the new surface goes last.
      int len = 1;
      if (spArray == null)
      {
        spArray = new SpaceForm[2];
        spArray[0] = (radioButton2.Checked) ? srfi : srfr;
        spArray[1] = new Surface(fn, false);
      }
      else
      {
        len = spArray.Length;
        SpaceForm []tmp = new SpaceForm[len+1];
        for (int i = 0; i < len; i++)
          tmp[i] = spArray[i];
        tmp[len] = new Surface(fn, false);
        spArray = tmp;
      }
      spArray[len].Alpha = alpha;
      spArray[len].Closed = false;
      PlotWorld();
    }

    private void SaveCurrentFrame_Click(object sender, System.EventArgs e)
    {
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
      sfd.InitialDirectory = System.Environment.CurrentDirectory;
      sfd.ShowDialog();
      string fn = sfd.FileName;
      if (fn.Length == 0)
        return;
      // Saves the bitmap of the frame on screen.
      bm[CurrentAnimationStep].Save(fn);
    }

    private void LoadToCurrent_Click(object sender, System.EventArgs e)
    {
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
      ofd.InitialDirectory = System.Environment.CurrentDirectory;
      ofd.ShowDialog();
      string fn = ofd.FileName;
      if (fn.Length == 0)
        return;
      // Replaces only the current frame's slot, and the image is shown at once.
      bm[CurrentAnimationStep] = new Bitmap(fn);
      Graph.Image = bm[CurrentAnimationStep];
    }

    /// <summary>
    /// Steps one frame forward in single-frame mode. If the last step went backward, AnimationStep
    /// trails the current frame and is moved to current+1, except in the wrap case of step 0 after
    /// frame frames-1. With 32 frames, current 5 and step 4, it shows 6 and leaves 7 next.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e)
    {
			if (hScrollBar2.Value <= hScrollBar2.Minimum)
			{
        if (AnimationStep < CurrentAnimationStep)
        {
          if (AnimationStep !=0 || CurrentAnimationStep != frames-1)
          {
            AnimationStep = (CurrentAnimationStep+1)%frames;
          }
        }
        SelectBitmap(AnimationStep);
        AnimationStep = (AnimationStep+1)%frames;
        SpeedLabel.Text = CurrentAnimationStep.ToString(nfi);
			}
    }

    /// <summary>
    /// Steps one frame back, mirroring button1_Click: with current 5 and a forward step of 6 it
    /// shows 4 and leaves 3 next. The wrap case of frame 0 after frames-1 is left alone.
    /// </summary>
    private void button2_Click(object sender, System.EventArgs e)
    {
			if (hScrollBar2.Value <= hScrollBar2.Minimum)
			{
         if (AnimationStep > CurrentAnimationStep)
        {
          if (AnimationStep != frames-1 || CurrentAnimationStep !=0)
          {
            AnimationStep = CurrentAnimationStep-1;
            if (AnimationStep < 0)
              AnimationStep = frames - 1;
          }
        }
        SelectBitmap(AnimationStep);
        AnimationStep--;
        if (AnimationStep < 0)
          AnimationStep = frames - 1;
        SpeedLabel.Text = CurrentAnimationStep.ToString(nfi);
			}
    }
		#endregion

	}
}
