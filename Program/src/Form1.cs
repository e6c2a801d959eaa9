/*
 * Windows Forms front end that reads three numbers a, b and m from text boxes and checks each one
 * through ClientApp.ControlNumber. On each button click it then runs one ClientApp operation and
 * times it from before ClientApp is constructed until the result returns. Every run appends its
 * method label, the three bit lengths reported by that same ClientApp instance and the elapsed
 * milliseconds to five parallel string arrays, with i_row as the shared cursor. The export button
 * replays those arrays into a new Excel workbook over COM interop. Sheet 1 holds the runs in order
 * with two charts, and sheet 2 splits them into per-method blocks chosen by comparing labels.
 */
namespace Program
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using PelneLia.Client;
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Main window. It takes a, b and m as text and runs one card operation per button. It shows
    /// the result and the elapsed time, and logs each run for export to a spreadsheet.
    /// </summary>
    public class Form1 : Form
    {
        private Button rsa_btn;
        /// <summary>
        /// Output box. Each operation replaces its whole text with the new result, so only the
        /// latest run is shown.
        /// </summary>
        private TextBox okno;
        /// <summary>
        /// textBox1, textBox2 and textBox3 hold a, b and m in that order. Their starting text is
        /// loaded from the form's resources.
        /// </summary>
        private TextBox textBox1;
        private TextBox textBox2;
        private TextBox textBox3;
        private Button Secti_btn;
        private Button Nasob_btn;
        private Button comba_btn;
        private Button export_btn;
        private Label label2;
        private Label label3;
        private Label label4;     
        private OpenFileDialog openFileDialog1;
        private IContainer components;
        private Button subs_btn;
        private Button exp_btn;
        private Label label5;
        private Label label6;
        private Label label7;
        /// <summary>
        /// Shows the elapsed whole milliseconds of the latest accepted run. It starts as dots until
        /// a run passes validation.
        /// </summary>
        private Label cas_lb;
        private Label label8;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem menuToolStripMenuItem;
        private ToolStripMenuItem aboutSWToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private Label label9;
        private Label label10;
        private Label label11;
        private static double cas;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null when the designer added no components that need disposal.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.rsa_btn = new System.Windows.Forms.Button();

            this.okno = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.Secti_btn = new System.Windows.Forms.Button();
            this.Nasob_btn = new System.Windows.Forms.Button();
            this.comba_btn = new System.Windows.Forms.Button();
            this.export_btn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.subs_btn = new System.Windows.Forms.Button();
            this.exp_btn = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.cas_lb = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.menuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutSWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();

            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // rsa_btn
            //	     
            this.rsa_btn.Location = new System.Drawing.Point(276, 374);
            this.rsa_btn.Name = "rsa_btn";
            this.rsa_btn.Size = new System.Drawing.Size(91, 38);
            this.rsa_btn.TabIndex = 0;
            this.rsa_btn.Text = "Multiplication (RSA tunnel)";
            this.rsa_btn.UseVisualStyleBackColor = true;
            this.rsa_btn.Click += new System.EventHandler(this.rsa_btn_Click);
            //
            // okno
            //
            this.okno.Location = new System.Drawing.Point(82, 443);
            this.okno.Multiline = true;
            this.okno.Name = "okno";
            this.okno.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.okno.Size = new System.Drawing.Size(563, 167);
            this.okno.TabIndex = 1;
            //
            // textBox1
            //
            this.textBox1.Location = new System.Drawing.Point(82, 229);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(699, 36);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = resources.GetString("textBox1.Text");
            //
            // textBox2
            //
            this.textBox2.Location = new System.Drawing.Point(82, 271);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(699, 40);
            this.textBox2.TabIndex = 3;
            this.textBox2.Text = resources.GetString("textBox2.Text");
            //
            // textBox3
            //
            this.textBox3.Location = new System.Drawing.Point(82, 317);
            this.textBox3.Multiline = true;
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(699, 50);
            this.textBox3.TabIndex = 4;
            this.textBox3.Text = resources.GetString("textBox3.Text");
            //
            // Secti_btn
            //
            this.Secti_btn.Location = new System.Drawing.Point(82, 376);
            this.Secti_btn.Name = "Secti_btn";
            this.Secti_btn.Size = new System.Drawing.Size(75, 36);
            this.Secti_btn.TabIndex = 9;
            this.Secti_btn.Text = "Addition";
            this.Secti_btn.UseVisualStyleBackColor = true;
            this.Secti_btn.Click += new System.EventHandler(this.Secti_btn_Click);
            //
            // Nasob_btn
            //
            this.Nasob_btn.Location = new System.Drawing.Point(373, 375);
            this.Nasob_btn.Name = "Nasob_btn";
            this.Nasob_btn.Size = new System.Drawing.Size(90, 39);
            this.Nasob_btn.TabIndex = 10;
            this.Nasob_btn.Text = "Multiplication (Schoolbook)";
            this.Nasob_btn.UseVisualStyleBackColor = true;
            this.Nasob_btn.Click += new System.EventHandler(this.Nasob_btn_Click);
            //
            // comba_btn
            //
            this.comba_btn.Location = new System.Drawing.Point(469, 376);
            this.comba_btn.Name = "comba_btn";
            this.comba_btn.Size = new System.Drawing.Size(89, 39);
            this.comba_btn.TabIndex = 11;
            this.comba_btn.Text = "Multiplication (Comba)";
            this.comba_btn.UseVisualStyleBackColor = true;
            this.comba_btn.Click += new System.EventHandler(this.comba_btn_Click);
            //
            // export_btn
            //
            this.export_btn.Location = new System.Drawing.Point(703, 376);
            this.export_btn.Name = "export_btn";
            this.export_btn.Size = new System.Drawing.Size(77, 39);
            this.export_btn.TabIndex = 12;
            this.export_btn.Text = "Export to Excel";
            this.export_btn.UseVisualStyleBackColor = true;
            this.export_btn.Click += new System.EventHandler(this.export_btn_Click);
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(62, 232);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "a:";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(62, 274);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "b:";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(62, 320);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(18, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "m:";
            //
            // openFileDialog1
            //
            this.openFileDialog1.FileName = "openFileDialog1";
            //
            // subs_btn
            //
            this.subs_btn.Location = new System.Drawing.Point(172, 376);
            this.subs_btn.Name = "subs_btn";
            this.subs_btn.Size = new System.Drawing.Size(75, 36);
            this.subs_btn.TabIndex = 16;
            this.subs_btn.Text = "Subtraction";
            this.subs_btn.UseVisualStyleBackColor = true;
            this.subs_btn.Click += new System.EventHandler(this.subs_btn_Click);
            //
            // exp_btn
            //
            this.exp_btn.Location = new System.Drawing.Point(583, 376);
            this.exp_btn.Name = "exp_btn";
            this.exp_btn.Size = new System.Drawing.Size(86, 39);
            this.exp_btn.TabIndex = 17;
            this.exp_btn.Text = "Exponentiation";
            this.exp_btn.UseVisualStyleBackColor = true;
            this.exp_btn.Click += new System.EventHandler(this.exp_btn_Click);
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(65, 208);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(39, 13);
            this.label5.TabIndex = 18;
            this.label5.Text = "Inputs:";
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(65, 427);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(42, 13);
            this.label6.TabIndex = 19;
            this.label6.Text = "Output:";
            //
            // label7
            //
            this.label7.Location = new System.Drawing.Point(651, 466);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(115, 31);
            this.label7.TabIndex = 20;
            this.label7.Text = "Time of arithmetic operation on card [ms]:";
            //
            // cas_lb
            //
            this.cas_lb.AutoSize = true;
            this.cas_lb.Location = new System.Drawing.Point(700, 497);
            this.cas_lb.Name = "cas_lb";
            this.cas_lb.Size = new System.Drawing.Size(25, 13);
            this.cas_lb.TabIndex = 21;
            this.cas_lb.Text = "......";
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(79, 41);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(690, 13);
            this.label8.TabIndex = 22;
            this.label8.Text = "The software (Modular Arithmetic Library for .NET Cards) was sponsored by the Technology Agency of the Czech Republic (project TA02011260)";
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(819, 24);
            this.menuStrip1.TabIndex = 23;
            this.menuStrip1.Text = "menuStrip1";
            //
            // menuToolStripMenuItem
            //
            this.menuToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.aboutSWToolStripMenuItem,
			this.exitToolStripMenuItem});
            this.menuToolStripMenuItem.Name = "menuToolStripMenuItem";
            this.menuToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.menuToolStripMenuItem.Text = "Menu";
            //
            // aboutSWToolStripMenuItem
            //
            this.aboutSWToolStripMenuItem.Name = "aboutSWToolStripMenuItem";
            this.aboutSWToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.aboutSWToolStripMenuItem.Text = "About SW";
            this.aboutSWToolStripMenuItem.Click += new System.EventHandler(this.aboutSWToolStripMenuItem_Click);
            //
            // exitToolStripMenuItem
            //
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.Image = ((System.Drawing.Image) (resources.GetObject("label9.Image")));
            this.label9.Location = new System.Drawing.Point(79, 93);
            this.label9.MinimumSize = new System.Drawing.Size(190, 60);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(190, 60);
            this.label9.TabIndex = 24;
            //
            // label10
            //
            this.label10.AutoSize = true;
            this.label10.Image = ((System.Drawing.Image) (resources.GetObject("label10.Image")));
            this.label10.Location = new System.Drawing.Point(591, 93);
            this.label10.MinimumSize = new System.Drawing.Size(190, 60);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(190, 60);
            this.label10.TabIndex = 25;
            //
            // label11
            //
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(79, 65);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(646, 13);
            this.label11.TabIndex = 26;
            this.label11.Text = "Tento software (Knihovna modulární aritmetiky na platformě .NET Card) byl vytvoře" +
    "n s finanční podporou  TA ČR (projekt TA02011260)";
            //
            // Form1
            //
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(819, 642);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.cas_lb);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.exp_btn);
            this.Controls.Add(this.subs_btn);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.export_btn);
            this.Controls.Add(this.comba_btn);
            this.Controls.Add(this.Nasob_btn);
            this.Controls.Add(this.Secti_btn);
            this.Controls.Add(this.textBox3);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.okno);
            this.Controls.Add(this.rsa_btn);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Modular Arithmetic Library for .NET Cards";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Next free log slot. It starts at 2 so that a log index equals the spreadsheet row it is
        /// written to, with row 1 holding the headers.
        /// </summary>
        public int i_row = 2;
        /// <summary>
        /// Parallel logs indexed by i_row; entry k of each array describes the same run. They start
        /// with 100 slots and save_data doubles them when full.
        /// </summary>
        private string[] metoda = new string[100];
        /// <summary>
        /// Slots 0 and 1 of these arrays are never written and stay null, because logging starts at
        /// i_row 2. lena, lenb and lenm hold the bit lengths as ClientApp reports them, already
        /// converted to text.
        /// </summary>
        private string[] lena = new string[100];
        public string[] lenb = new string[100];
        public string[] lenm = new string[100];
        /// <summary>
        /// Elapsed milliseconds as text, the same value shown in cas_lb for that run.
        /// </summary>
        public string[] caspole = new string[100];

        /// <summary>
        /// Field initializers have already set i_row to 2 and created the 100-slot logs before this
        /// body runs.
        /// </summary>
        public Form1()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            this.InitializeComponent();
        }

        /// <summary>
        /// Handlers only forward to the public Spust methods, so the same timed and logged run can
        /// be started without a click.
        /// </summary>
        private void rsa_btn_Click(object sender, EventArgs e)
        {
            this.SpustRSAtunel();
        }

        /// <summary>
        /// Validates a, b and m, runs ClientApp.FastMulti, then shows the result and time and logs
        /// the run under "RSA". The other Spust methods repeat this sequence and differ only in the
        /// ClientApp call and the label.
        /// </summary>
        public void SpustRSAtunel()
        {
            // The text is passed exactly as typed, without trimming, both to ControlLen and to the
            // operation.
            string A = textBox1.Text;
            string B = textBox2.Text;
            string M = textBox3.Text;

            // Because && stops at the first input that fails, the user sees at most one message
            // box per click.
            bool ret = ControlLen(A) && ControlLen(B) && ControlLen(M);
            // On a rejected input nothing is run, timed or logged, and okno and cas_lb keep the
            // previous run's values.
            if (ret) {
                // The start time is taken before ClientApp is constructed, so the reported figure
                // covers construction and the whole call, not only the arithmetic on the card.
                long T = DateTime.Now.Ticks;
                ClientApp app = new ClientApp();

                // Assignment rather than += clears the previous output before the line break is
                // appended.
                okno.Text = app.FastMulti(A, B, M);
                // Ticks are 100 ns units, so dividing by 10000 gives whole milliseconds,
                // truncated: 25,000,000 ticks give 2500 ms, and 9,999 ticks give 0.
                T = (DateTime.Now.Ticks - T) / 10000;

                // Uses CRLF because a multiline TextBox breaks lines on "\r\n".
                okno.Text += "\r\n";
                // Display and log share one value: T is formatted once here and again for
                // save_data, and both come from the same number.
                cas_lb.Text = T.ToString();

                // The method label must match one of the strings ExportToExcel compares against,
                // or the run lands in the "All" block of the second sheet. The bit lengths are
                // read from the same instance that ran the operation.
                save_data(T.ToString(), app.getA_length().ToString(), app.getB_length().ToString(), app.getM_length().ToString(), "RSA");
            }
        }

        public void InicializaceVstup() 
        {
            String A = textBox1.Text;
            String B = textBox2.Text;
            String M = textBox3.Text;
        }
        
        private void Secti_btn_Click(object sender, EventArgs e)
        {
            this.SpustAdd();
        }

        /// <summary>
        /// Runs ClientApp.FastAdd with the same validate, time, show and log sequence as
        /// SpustRSAtunel.
        /// </summary>
        public void SpustAdd() 
        {
            string A = textBox1.Text;
            string B = textBox2.Text;
            string M = textBox3.Text;

            bool ret = ControlLen(A) && ControlLen(B) && ControlLen(M);
            if (ret)
            {
                long T = DateTime.Now.Ticks;
                ClientApp app = new ClientApp();
                okno.Text = app.FastAdd(A, B, M);
                T = (DateTime.Now.Ticks - T) / 10000;

                
                okno.Text += "\r\n";

                cas_lb.Text = T.ToString();

                // "Add" matches the Addition block of sheet 2, in columns 26 to 29.
                save_data(T.ToString(), app.getA_length().ToString(), app.getB_length().ToString(), app.getM_length().ToString(), "Add");
            }
        }

        private void Nasob_btn_Click(object sender, EventArgs e)
        {
            this.SpustSchoolbook();
        }

        /// <summary>
        /// Runs ClientApp.VypoctiSoucin with the shared validate, time, show and log sequence.
        /// </summary>
        public void SpustSchoolbook()
        {
            string A = textBox1.Text;
            string B = textBox2.Text;
            string M = textBox3.Text;

            bool ret = ControlLen(A) && ControlLen(B) && ControlLen(M);
            if (ret) {
                long T = DateTime.Now.Ticks;
                ClientApp app = new ClientApp();
                okno.Text = app.VypoctiSoucin(A, B, M);
                T = (DateTime.Now.Ticks - T) / 10000;

                okno.Text += "\r\n";

                cas_lb.Text = T.ToString();

                // The label is lowercase, and ExportToExcel compares with ==, which is ordinal and
                // case-sensitive. Changing it to "Schoolbook" would move these runs from columns 8
                // to 11 into the "All" block.
                save_data(T.ToString(), app.getA_length().ToString(), app.getB_length().ToString(), app.getM_length().ToString(), "schoolbook");
            }
        }

        private void comba_btn_Click(object sender, EventArgs e)
        {
            this.SpustComba();
        }

        /// <summary>
        /// Runs ClientApp.VypoctiSoucinComba with the shared validate, time, show and log sequence.
        /// </summary>
        public void SpustComba()
        {
            string A = textBox1.Text;
            string B = textBox2.Text;
            string M = textBox3.Text;

            bool ret = ControlLen(A) && ControlLen(B) && ControlLen(M);
            if (ret) {
                long T = DateTime.Now.Ticks;
                ClientApp app = new ClientApp();
                okno.Text = app.VypoctiSoucinComba(A, B, M);
                T = (DateTime.Now.Ticks - T) / 10000;

                okno.Text += "\r\n";

                cas_lb.Text = T.ToString();

                // Lowercase "comba" is matched exactly and goes to columns 20 to 23 of sheet 2.
                save_data(T.ToString(), app.getA_length().ToString(), app.getB_length().ToString(), app.getM_length().ToString(), "comba");
            }
        }

        private void subs_btn_Click(object sender, EventArgs e)
        {
            this.SpustSubs();
        }

        /// <summary>
        /// Runs ClientApp.VypoctiOdcitani with the shared validate, time, show and log sequence.
        /// </summary>
        public void SpustSubs()
        {
            string A = textBox1.Text;
            string B = textBox2.Text;
            string M = textBox3.Text;

            bool ret = ControlLen(A) && ControlLen(B) && ControlLen(M);
            if (ret) {
                long T = DateTime.Now.Ticks;
                ClientApp app = new ClientApp();
                okno.Text = app.VypoctiOdcitani(A, B, M);
                T = (DateTime.Now.Ticks - T) / 10000;

                okno.Text += "\r\n";

                cas_lb.Text = T.ToString();

                // "Sub" goes to the Substraction block, columns 32 to 35.
                save_data(T.ToString(), app.getA_length().ToString(), app.getB_length().ToString(), app.getM_length().ToString(), "Sub");
            }
        }

        private void exp_btn_Click(object sender, EventArgs e)
        {
            this.SpustEx();
        }

        /// <summary>
        /// Runs ClientApp.FastPower with the shared validate, time, show and log sequence.
        /// </summary>
        public void SpustEx()
        {
            string A = textBox1.Text;
            string B = textBox2.Text;
            string M = textBox3.Text;

            bool ret = ControlLen(A) && ControlLen(B) && ControlLen(M);
            if (ret) {
                long T = DateTime.Now.Ticks;
                ClientApp app = new ClientApp();
                okno.Text = app.FastPower(A, B, M);
                T = (DateTime.Now.Ticks - T) / 10000;

                okno.Text += "\r\n";

                cas_lb.Text = T.ToString();

                // "Ex" goes to the Exponentiation block, columns 38 to 41. Each of the six labels
                // this form passes has its own block on sheet 2.
                save_data(T.ToString(), app.getA_length().ToString(), app.getB_length().ToString(), app.getM_length().ToString(), "Ex");
            }
        }

        /// <summary>
        /// Returns false and shows a message when the input is rejected. A return of 0 from
        /// ClientApp.ControlNumber is treated as a format error, and anything above 128 as too
        /// long.
        /// </summary>
        public bool ControlLen(string str){
            // ControlLen is called once per input, so each value is checked separately and the
            // limit applies to a, b and m alike.
            int l = ClientApp.ControlNumber(str);
            
            int max_len = 128;

            // The limit is inclusive: an l of exactly 128 passes and 129 fails. The two checks
            // exclude each other, so one call shows at most one message.
            if (l > max_len)
            {
                MessageBox.Show("Too long numbers in input, please reduce the bit-lenght under 1024 bits.");
                return false;
            }
            else
            if (l == 0)
            {
                MessageBox.Show("Bad format of numbers in input, please check the numbers.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records one run at slot i_row and advances it. All values are stored as text, the form
        /// in which they are later written to cells.
        /// </summary>
        public void save_data(string Cas,string Lena,string Lenb,string Lenm,string Metoda)

        {
            // The arrays grow only when i_row reaches their length. At i_row 100 each grows to
            // 200, so slots 100 to 199 become free and the next growth happens at 200. All five
            // are resized together so that index k still means the same run in each.
            if (this.i_row == this.metoda.Length)
            {
                // Array.Resize copies the existing elements into a new array and replaces the
                // field's reference, so earlier entries keep their indexes.
                Array.Resize(ref this.metoda, 2 * this.i_row);
                Array.Resize(ref this.lena, 2 * this.i_row);
                Array.Resize(ref this.lenb, 2 * this.i_row);
                Array.Resize(ref this.lenm, 2 * this.i_row);
                Array.Resize(ref this.caspole, 2 * this.i_row);
            }
     
            this.metoda[this.i_row] = Metoda;
            this.lena[this.i_row] = Lena;
            this.lenb[this.i_row] = Lenb;
            this.lenm[this.i_row] = Lenm;
            this.caspole[this.i_row] = Cas;
            // Advanced only after all five slots are written, so i_row minus 2 is the number of
            // logged runs.
            this.i_row++;
        }


        /// <summary>
        /// Releases one COM wrapper and then forces a collection. ExportToExcel calls it three
        /// times, once each for the application, the workbook and sheet 1.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
                // Drops this wrapper's hold on the COM object. The collection in finally runs
                // whether or not the release succeeded.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
               
                obj = null;
                // A failed release is reported in a message box and the method still returns
                // normally, so ExportToExcel goes on to the next release.
                MessageBox.Show("Unable to release the Object " + ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// An i_row above its starting value of 2 means at least one run has been logged.
        /// </summary>
        private void export_btn_Click(object sender, EventArgs e)
        {
            if (i_row > 2)
                this.ExportToExcel();
            else
                MessageBox.Show("No results, no export to excel!");
        }

        /// <summary>
        /// Builds a workbook in which sheet 1 lists every run in the order made, with two charts,
        /// and sheet 2 groups the runs by method. It then saves the workbook, closes it and quits
        /// Excel.
        /// </summary>
        private void ExportToExcel()
        {
            Excel.Application excelApp;
            Excel.Workbook oWB;
            Excel.Worksheet oSheet, oSheet2;
            // Missing.Value is passed for optional COM parameters so that Excel applies their
            // defaults.
            Missing oMissing = System.Reflection.Missing.Value;
            
            int i;
            //Start Excel and get Application object.
            excelApp = new Excel.Application();

            //Get a new workbook.
            oWB = excelApp.Workbooks.Add(oMissing);

            // Excel collections and cell coordinates are 1-based, so Sheets[1] is the first sheet
            // and Cells[1, 1] is A1.
            oSheet = (Excel.Worksheet)oWB.Sheets[1];
            oSheet.Cells[1, 1] = "Method";
            oSheet.Cells[1, 2] = "Bit-length a [bit]";
            oSheet.Cells[1, 3] = "Bit-length b [bit]";
            oSheet.Cells[1, 4] = "Bit-length mod [bit]";
            oSheet.Cells[1, 5] = "Measured Time [ms]";

            // Excel may be set to start new workbooks with one sheet; then a second is added.
            if (oWB.Sheets.Count < 2)
                oWB.Sheets.Add(oMissing, oSheet, oMissing, oMissing);
            // Add is passed oSheet as its After argument, so the added sheet follows the first one
            // and index 2 then refers to a sheet in either case.
            oSheet2 = (Excel.Worksheet)oWB.Sheets[2];

            // Sheet 2 is laid out in blocks six columns wide. Titles sit in row 1 at columns 1, 7,
            // 13, 19, 25, 31 and 37, with headers in row 2 and data from row 3. Each block keeps
            // its own next-row counter.
            oSheet2.Cells[1, 1] = "All";
            // One range variable is reused for both chart sources below.
            Excel.Range oRng2;
            // Next free row of each block. All start at 3, below that block's header row.
            int i_rs=3;
            oSheet2.Cells[2,2] = "Bit-length a [bit]";
            oSheet2.Cells[2,3] = "Bit-length b [bit]";
            oSheet2.Cells[2,4] = "Bit-length mod [bit]";
            oSheet2.Cells[2,5] = "Measured Time [ms]";


            // Sch
            oSheet2.Cells[1, 7] = "Schoolbook";
            // Each block has its title in its first column, four data columns after it, and a
            // sixth column left empty as a gap before the next title. In the "All" block, column 1
            // stays empty in the data rows.
            int i_sc = 3;
            oSheet2.Cells[2, 8] = "Bit-length a [bit]";
            oSheet2.Cells[2, 9] = "Bit-length b [bit]";
            oSheet2.Cells[2, 10] = "Bit-length mod [bit]";
            oSheet2.Cells[2, 11] = "Measured Time [ms]";

            // RSA
 
            oSheet2.Cells[1, 13] = "RSAtunnel";

            int i_rsa = 3;
            oSheet2.Cells[2, 14] = "Bit-length a [bit]";
            oSheet2.Cells[2, 15] = "Bit-length b [bit]";
            oSheet2.Cells[2, 16] = "Bit-length mod [bit]";
            oSheet2.Cells[2, 17] = "Measured Time [ms]";

            // Comba
            oSheet2.Cells[1, 19] = "Comba";

            int i_c = 3;
            oSheet2.Cells[2, 20] = "Bit-length a [bit]";
            oSheet2.Cells[2, 21] = "Bit-length b [bit]";
            oSheet2.Cells[2, 22] = "Bit-length mod [bit]";
            oSheet2.Cells[2, 23] = "Measured Time [ms]";

            // Add 

            oSheet2.Cells[1, 25] = "Addition";

            int i_add = 3;
            oSheet2.Cells[2, 26] = "Bit-length a [bit]";
            oSheet2.Cells[2, 27] = "Bit-length b [bit]";
            oSheet2.Cells[2, 28] = "Bit-length mod [bit]";
            oSheet2.Cells[2, 29] = "Measured Time [ms]";

            // Sub 

            oSheet2.Cells[1, 31] = "Substraction";

            int i_subs = 3;
            oSheet2.Cells[2, 32] = "Bit-length a [bit]";
            oSheet2.Cells[2, 33] = "Bit-length b [bit]";
            oSheet2.Cells[2, 34] = "Bit-length mod [bit]";
            oSheet2.Cells[2, 35] = "Measured Time [ms]";

            // Power 

            oSheet2.Cells[1, 37] = "Exponentiation";

            int i_pow = 3;
            oSheet2.Cells[2, 38] = "Bit-length a [bit]";
            oSheet2.Cells[2, 39] = "Bit-length b [bit]";
            oSheet2.Cells[2, 40] = "Bit-length mod [bit]";
            oSheet2.Cells[2, 41] = "Measured Time [ms]";

            // Starts at 2 so the log index is also the row on sheet 1.
            for (i = 2; i < i_row; i++) {
                // Sheet 1 row i receives log entry i unchanged, so the runs stay in the order they
                // were made, whatever their method.
                oSheet.Cells[i, 1] = this.metoda[i];
                oSheet.Cells[i, 2] = this.lena[i];
                oSheet.Cells[i, 3] = this.lenb[i];
                oSheet.Cells[i, 4] = this.lenm[i];
                oSheet.Cells[i, 5] = this.caspole[i];


                // Each run goes to exactly one block. For example, a log of Add, RSA, Add fills
                // sheet 1 rows 2 to 4, sheet 2 rows 3 and 4 in columns 26 to 29, and row 3 in
                // columns 14 to 17.
                if (this.metoda[i] == "schoolbook")
                {
                    oSheet2.Cells[i_sc, 8] = this.lena[i];
                    oSheet2.Cells[i_sc, 9] = this.lenb[i];
                    oSheet2.Cells[i_sc, 10] = this.lenm[i];
                    oSheet2.Cells[i_sc, 11] = this.caspole[i];
                    i_sc++;
                }
                else if (this.metoda[i] == "RSA")
                {
                    oSheet2.Cells[i_rsa, 14] = this.lena[i];
                    oSheet2.Cells[i_rsa, 15] = this.lenb[i];
                    oSheet2.Cells[i_rsa, 16] = this.lenm[i];
                    oSheet2.Cells[i_rsa, 17] = this.caspole[i];
                    i_rsa++;
                }
                else if (this.metoda[i] == "comba")
                {
                    oSheet2.Cells[i_c, 20] = this.lena[i];
                    oSheet2.Cells[i_c, 21] = this.lenb[i];
                    oSheet2.Cells[i_c, 22] = this.lenm[i];
                    oSheet2.Cells[i_c, 23] = this.caspole[i];
                    i_c++;
                }
                else if (this.metoda[i] == "Add")
                {
                    oSheet2.Cells[i_add, 26] = this.lena[i];
                    oSheet2.Cells[i_add, 27] = this.lenb[i];
                    oSheet2.Cells[i_add, 28] = this.lenm[i];
                    oSheet2.Cells[i_add, 29] = this.caspole[i];
                    i_add++;
                }
                else if (this.metoda[i] == "Sub")
                {
                    oSheet2.Cells[i_subs, 32] = this.lena[i];
                    oSheet2.Cells[i_subs, 33] = this.lenb[i];
                    oSheet2.Cells[i_subs, 34] = this.lenm[i];
                    oSheet2.Cells[i_subs, 35] = this.caspole[i];
                    i_subs++;
                }
                else if (this.metoda[i] == "Ex")
                {
                    oSheet2.Cells[i_pow, 38] = this.lena[i];
                    oSheet2.Cells[i_pow, 39] = this.lenb[i];
                    oSheet2.Cells[i_pow, 40] = this.lenm[i];
                    oSheet2.Cells[i_pow, 41] = this.caspole[i];
                    i_pow++;
                }
                else
                {
                    // Any label not matched above goes to the "All" block in columns 2 to 5.
                    oSheet2.Cells[i_rs, 2] = this.lena[i];
                    oSheet2.Cells[i_rs, 3] = this.lenb[i];
                    oSheet2.Cells[i_rs, 4] = this.lenm[i];
                    oSheet2.Cells[i_rs, 5] = this.caspole[i];
                    i_rs++;
                } 
            }
            // ChartObjects(Type.Missing) returns the collection of all embedded charts on sheet 1.
            // Adding to it places a new chart on that sheet.
            Microsoft.Office.Interop.Excel.ChartObjects xlCharts = (Microsoft.Office.Interop.Excel.ChartObjects)oSheet.ChartObjects(Type.Missing);
            // Arguments are left, top, width and height in points. The second chart uses top 300
            // so that it sits below this one.
            Microsoft.Office.Interop.Excel.ChartObject myChart = xlCharts.Add(270, 10, 300, 250);
            Microsoft.Office.Interop.Excel.Chart chartPage = myChart.Chart;

            // The fixed range covers the header row and the first 19 runs only, so later rows are
            // not charted.
            oRng2 = oSheet.get_Range("A1","d20");

            // The first chart's source is columns A to D, so it takes in the method label column
            // along with the three bit lengths.
            chartPage.SetSourceData(oRng2, oMissing);
            chartPage.ChartType = Microsoft.Office.Interop.Excel.XlChartType.xlXYScatterLinesNoMarkers;

            // The collection is fetched again, and the second chart is added beside the first on
            // the same sheet.
            Microsoft.Office.Interop.Excel.ChartObjects xlCharts2 = (Microsoft.Office.Interop.Excel.ChartObjects)oSheet.ChartObjects(Type.Missing);
            Microsoft.Office.Interop.Excel.ChartObject myChart2 = xlCharts2.Add(270, 300, 300, 250);
            Microsoft.Office.Interop.Excel.Chart chartPage2 = myChart2.Chart;

            // Columns D and E: modulus bit length against measured time.
            oRng2 = oSheet.get_Range("d1", "e20");

            chartPage2.SetSourceData(oRng2, oMissing);
            // xlYStick draws the selected columns as vertical sticks rather than a scatter line.
            chartPage2.ChartType = Microsoft.Office.Interop.Excel.XlChartType.xlYStick;

            //Save the excel file
            oWB.SaveAs("MeasurementMAOLibNETSmartCard.xls", Excel.XlFileFormat.xlWorkbookNormal, oMissing, oMissing, oMissing, oMissing, Excel.XlSaveAsAccessMode.xlExclusive, oMissing, oMissing, oMissing, oMissing, oMissing);


            // Close is given true for saving changes. The workbook already carries the name set by
            // SaveAs, and it is closed before Excel is asked to quit.
            oWB.Close(true, oMissing, oMissing);

            //Release the Excel objects
            excelApp.Quit();

            // Quit is called before the references are released.
            this.releaseObject(excelApp);
            this.releaseObject(oWB);
            this.releaseObject(oSheet);
            // Shown only after saving, closing, quitting and all three releases have returned.
            MessageBox.Show("File created !");
        }

        private void aboutSWToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Builds the About text from the window title and both sponsorship labels, separated
            // by blank lines, so it always matches what the form displays.
            MessageBox.Show(this.Text + "\r\n\r\n" + label8.Text + "\r\n\r\n" + label11.Text);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Exits only when the runtime reports that the caller may quit. Otherwise the user is
            // asked to wait.
            if (Application.AllowQuit)
                Application.Exit();
            else
                MessageBox.Show("The application is still in progress, please wait");
        }
    }
}
