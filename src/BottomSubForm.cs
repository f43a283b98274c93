/*
 * A bottom-docked panel lays out a row of step boxes, each with a button and, for some, parameter
 * text boxes. Clicks are forwarded to methods on mainForm, and the numeric fields are parsed
 * first. The owner must assign mainForm before any button is clicked, and calls SetStep to choose
 * which boxes are enabled and SetFileName to show the current file. The "Step Two" box holding
 * btnDataLoad is hidden and sits at the far right, so SetStep can enable it but it is never seen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
namespace WindowsFormsApplication1
{
    public class BottomSubForm : DockContent
    {
        private TextBox txtDistThres;
        private Button btnPreproc;
        private TextBox txtLODThres;
        private GroupBox groupBoxStepOne;
        private Label lbFileName;
        private GroupBox groupBoxStepTwo;
        private Button btnDataLoad;
        private GroupBox groupBoxStepThree;
        private Button btnDataGroup;
        private GroupBox groupBoxStepFour;
        private Button btnGroupProcess;
        private Label label2;
        private Label label1;
        /// <summary>
        /// Every click handler calls through this field without a null check, so it must be set
        /// before the panel is used.
        /// </summary>
        public  MainForm mainForm;
        private Label label4;
        private Label label3;
        private TextBox txtNbRun;
        private TextBox txtCollectMaps;
        private Label label5;
        private TextBox txtGroupNum;
        private GroupBox groupBoxStepFive;
        private Button btnMarkerInsert;
        private GroupBox groupBoxStepSix;
        private Button btnManualProcess;

        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and Dispose skips
        /// disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on the form and all six boxes while controls are added, then
        /// resumed, so one layout pass runs at the end. Defaults set here are DistThres "0.1",
        /// LODThres "10", GroupNum "10", NbRun "-1" and CollectMaps "1".
        /// </summary>
        private void InitializeComponent()
        {
            this.txtDistThres = new System.Windows.Forms.TextBox();
            this.btnPreproc = new System.Windows.Forms.Button();
            this.txtLODThres = new System.Windows.Forms.TextBox();
            this.groupBoxStepOne = new System.Windows.Forms.GroupBox();
            this.lbFileName = new System.Windows.Forms.Label();
            this.groupBoxStepTwo = new System.Windows.Forms.GroupBox();
            this.btnDataLoad = new System.Windows.Forms.Button();
            this.groupBoxStepThree = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtGroupNum = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnDataGroup = new System.Windows.Forms.Button();
            this.groupBoxStepFour = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtNbRun = new System.Windows.Forms.TextBox();
            this.txtCollectMaps = new System.Windows.Forms.TextBox();
            this.btnGroupProcess = new System.Windows.Forms.Button();
            this.groupBoxStepFive = new System.Windows.Forms.GroupBox();
            this.btnMarkerInsert = new System.Windows.Forms.Button();
            this.groupBoxStepSix = new System.Windows.Forms.GroupBox();
            this.btnManualProcess = new System.Windows.Forms.Button();
            this.groupBoxStepOne.SuspendLayout();
            this.groupBoxStepTwo.SuspendLayout();
            this.groupBoxStepThree.SuspendLayout();
            this.groupBoxStepFour.SuspendLayout();
            this.groupBoxStepFive.SuspendLayout();
            this.groupBoxStepSix.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtDistThres
            // 
            this.txtDistThres.Location = new System.Drawing.Point(78, 23);
            this.txtDistThres.Name = "txtDistThres";
            this.txtDistThres.Size = new System.Drawing.Size(100, 21);
            this.txtDistThres.TabIndex = 0;
            this.txtDistThres.Text = "0.1";
            // 
            // btnPreproc
            // 
            this.btnPreproc.Location = new System.Drawing.Point(6, 132);
            this.btnPreproc.Name = "btnPreproc";
            this.btnPreproc.Size = new System.Drawing.Size(101, 23);
            this.btnPreproc.TabIndex = 1;
            this.btnPreproc.Text = "DataLoad";
            this.btnPreproc.UseVisualStyleBackColor = true;
            this.btnPreproc.Click += new System.EventHandler(this.btnPreproc_Click);
            // 
            // txtLODThres
            // 
            this.txtLODThres.Location = new System.Drawing.Point(78, 55);
            this.txtLODThres.Name = "txtLODThres";
            this.txtLODThres.Size = new System.Drawing.Size(100, 21);
            this.txtLODThres.TabIndex = 2;
            this.txtLODThres.Text = "10";
            // 
            // groupBoxStepOne
            // 
            this.groupBoxStepOne.Controls.Add(this.lbFileName);
            this.groupBoxStepOne.Controls.Add(this.btnPreproc);
            this.groupBoxStepOne.Location = new System.Drawing.Point(12, 13);
            this.groupBoxStepOne.Name = "groupBoxStepOne";
            this.groupBoxStepOne.Size = new System.Drawing.Size(120, 172);
            this.groupBoxStepOne.TabIndex = 4;
            this.groupBoxStepOne.TabStop = false;
            this.groupBoxStepOne.Text = "Stept One";
            // 
            // lbFileName
            // 
            this.lbFileName.AutoSize = true;
            this.lbFileName.Location = new System.Drawing.Point(11, 21);
            this.lbFileName.Name = "lbFileName";
            this.lbFileName.Size = new System.Drawing.Size(0, 12);
            this.lbFileName.TabIndex = 2;
            // 
            // groupBoxStepTwo
            // 
            this.groupBoxStepTwo.Controls.Add(this.btnDataLoad);
            this.groupBoxStepTwo.Location = new System.Drawing.Point(1029, 13);
            this.groupBoxStepTwo.Name = "groupBoxStepTwo";
            this.groupBoxStepTwo.Size = new System.Drawing.Size(131, 170);
            this.groupBoxStepTwo.TabIndex = 5;
            this.groupBoxStepTwo.TabStop = false;
            this.groupBoxStepTwo.Text = "Step Two";
            this.groupBoxStepTwo.Visible = false;
            // 
            // btnDataLoad
            // 
            this.btnDataLoad.Location = new System.Drawing.Point(16, 130);
            this.btnDataLoad.Name = "btnDataLoad";
            this.btnDataLoad.Size = new System.Drawing.Size(101, 23);
            this.btnDataLoad.TabIndex = 0;
            this.btnDataLoad.Text = "DataLoad1";
            this.btnDataLoad.UseVisualStyleBackColor = true;
            this.btnDataLoad.Click += new System.EventHandler(this.btnDataLoad_Click);
            // 
            // groupBoxStepThree
            // 
            this.groupBoxStepThree.Controls.Add(this.label5);
            this.groupBoxStepThree.Controls.Add(this.txtGroupNum);
            this.groupBoxStepThree.Controls.Add(this.label2);
            this.groupBoxStepThree.Controls.Add(this.label1);
            this.groupBoxStepThree.Controls.Add(this.btnDataGroup);
            this.groupBoxStepThree.Controls.Add(this.txtDistThres);
            this.groupBoxStepThree.Controls.Add(this.txtLODThres);
            this.groupBoxStepThree.Location = new System.Drawing.Point(157, 13);
            this.groupBoxStepThree.Name = "groupBoxStepThree";
            this.groupBoxStepThree.Size = new System.Drawing.Size(201, 170);
            this.groupBoxStepThree.TabIndex = 6;
            this.groupBoxStepThree.TabStop = false;
            this.groupBoxStepThree.Text = "Step Two";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 92);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 7;
            this.label5.Text = "GroupNum";
            // 
            // txtGroupNum
            // 
            this.txtGroupNum.Location = new System.Drawing.Point(78, 89);
            this.txtGroupNum.Name = "txtGroupNum";
            this.txtGroupNum.Size = new System.Drawing.Size(100, 21);
            this.txtGroupNum.TabIndex = 6;
            this.txtGroupNum.Text = "10";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 5;
            this.label2.Text = "LODThres";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "DistThres";
            // 
            // btnDataGroup
            // 
            this.btnDataGroup.Location = new System.Drawing.Point(76, 129);
            this.btnDataGroup.Name = "btnDataGroup";
            this.btnDataGroup.Size = new System.Drawing.Size(101, 23);
            this.btnDataGroup.TabIndex = 3;
            this.btnDataGroup.Text = "DataGroup";
            this.btnDataGroup.UseVisualStyleBackColor = true;
            this.btnDataGroup.Click += new System.EventHandler(this.btnDataGroup_Click);
            // 
            // groupBoxStepFour
            // 
            this.groupBoxStepFour.Controls.Add(this.label4);
            this.groupBoxStepFour.Controls.Add(this.label3);
            this.groupBoxStepFour.Controls.Add(this.txtNbRun);
            this.groupBoxStepFour.Controls.Add(this.txtCollectMaps);
            this.groupBoxStepFour.Controls.Add(this.btnGroupProcess);
            this.groupBoxStepFour.Location = new System.Drawing.Point(383, 13);
            this.groupBoxStepFour.Name = "groupBoxStepFour";
            this.groupBoxStepFour.Size = new System.Drawing.Size(221, 171);
            this.groupBoxStepFour.TabIndex = 7;
            this.groupBoxStepFour.TabStop = false;
            this.groupBoxStepFour.Text = "Stept Three";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 87);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "CollectMaps";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(22, 38);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "NbRun";
            // 
            // txtNbRun
            // 
            this.txtNbRun.Location = new System.Drawing.Point(99, 35);
            this.txtNbRun.Name = "txtNbRun";
            this.txtNbRun.Size = new System.Drawing.Size(100, 21);
            this.txtNbRun.TabIndex = 3;
            this.txtNbRun.Text = "-1";
            // 
            // txtCollectMaps
            // 
            this.txtCollectMaps.Location = new System.Drawing.Point(99, 78);
            this.txtCollectMaps.Name = "txtCollectMaps";
            this.txtCollectMaps.Size = new System.Drawing.Size(100, 21);
            this.txtCollectMaps.TabIndex = 4;
            this.txtCollectMaps.Text = "1";
            // 
            // btnGroupProcess
            // 
            this.btnGroupProcess.Location = new System.Drawing.Point(98, 130);
            this.btnGroupProcess.Name = "btnGroupProcess";
            this.btnGroupProcess.Size = new System.Drawing.Size(101, 23);
            this.btnGroupProcess.TabIndex = 0;
            this.btnGroupProcess.Text = "Order";
            this.btnGroupProcess.UseVisualStyleBackColor = true;
            this.btnGroupProcess.Click += new System.EventHandler(this.btnGroupProcess_Click);
            // 
            // groupBoxStepFive
            // 
            this.groupBoxStepFive.Controls.Add(this.btnMarkerInsert);
            this.groupBoxStepFive.Location = new System.Drawing.Point(629, 13);
            this.groupBoxStepFive.Name = "groupBoxStepFive";
            this.groupBoxStepFive.Size = new System.Drawing.Size(175, 171);
            this.groupBoxStepFive.TabIndex = 8;
            this.groupBoxStepFive.TabStop = false;
            this.groupBoxStepFive.Text = "Stept Four";
            // 
            // btnMarkerInsert
            // 
            this.btnMarkerInsert.Location = new System.Drawing.Point(6, 130);
            this.btnMarkerInsert.Name = "btnMarkerInsert";
            this.btnMarkerInsert.Size = new System.Drawing.Size(163, 23);
            this.btnMarkerInsert.TabIndex = 0;
            this.btnMarkerInsert.Text = "Try Unmapped Markers";
            this.btnMarkerInsert.UseVisualStyleBackColor = true;
            this.btnMarkerInsert.Click += new System.EventHandler(this.btnMarkerInsert_Click);
            // 
            // groupBoxStepSix
            // 
            this.groupBoxStepSix.Controls.Add(this.btnManualProcess);
            this.groupBoxStepSix.Location = new System.Drawing.Point(829, 13);
            this.groupBoxStepSix.Name = "groupBoxStepSix";
            this.groupBoxStepSix.Size = new System.Drawing.Size(175, 171);
            this.groupBoxStepSix.TabIndex = 9;
            this.groupBoxStepSix.TabStop = false;
            this.groupBoxStepSix.Text = "Stept Five";
            // 
            // btnManualProcess
            // 
            this.btnManualProcess.Location = new System.Drawing.Point(28, 130);
            this.btnManualProcess.Name = "btnManualProcess";
            this.btnManualProcess.Size = new System.Drawing.Size(101, 23);
            this.btnManualProcess.TabIndex = 0;
            this.btnManualProcess.Text = "ManualProcess";
            this.btnManualProcess.UseVisualStyleBackColor = true;
            this.btnManualProcess.Click += new System.EventHandler(this.btnManualProcess_Click);
            // 
            // BottomSubForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1154, 235);
            this.CloseButtonVisible = false;
            this.Controls.Add(this.groupBoxStepSix);
            this.Controls.Add(this.groupBoxStepFive);
            this.Controls.Add(this.groupBoxStepFour);
            this.Controls.Add(this.groupBoxStepThree);
            this.Controls.Add(this.groupBoxStepTwo);
            this.Controls.Add(this.groupBoxStepOne);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "BottomSubForm";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottom;
            this.TabText = "Genetic Map Creating";
            this.Text = "Genetic Map Creating";
            this.groupBoxStepOne.ResumeLayout(false);
            this.groupBoxStepOne.PerformLayout();
            this.groupBoxStepTwo.ResumeLayout(false);
            this.groupBoxStepThree.ResumeLayout(false);
            this.groupBoxStepThree.PerformLayout();
            this.groupBoxStepFour.ResumeLayout(false);
            this.groupBoxStepFour.PerformLayout();
            this.groupBoxStepFive.ResumeLayout(false);
            this.groupBoxStepSix.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public BottomSubForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// btnPreproc's caption is "DataLoad", but it calls DataProcess, not DataLoad.
        /// </summary>
        private void btnPreproc_Click(object sender, EventArgs e)
        {
            this.mainForm.DataProcess();
        }

        public void SetFileName(string fileName)
        {
            // lbFileName is AutoSize and starts with zero width, so the label grows to fit
            // whatever name is passed.
            this.lbFileName.Text = fileName;
        }


        /// <summary>
        /// Moves the panel to a workflow stage from 1 to 6. Each stage enables every step box up to
        /// and including its own and disables the rest, so step 4 enables boxes One to Four and
        /// disables Five and Six. Any other value leaves all boxes unchanged. The captions lag the
        /// field names: groupBoxStepThree reads "Step Two", groupBoxStepFour reads "Stept Three",
        /// and so on.
        /// </summary>
        public void SetStep(int step)
        {
            switch (step)
            {
                case 1:
                    this.groupBoxStepSix.Enabled = false;
                    this.groupBoxStepFive.Enabled = false;
                    this.groupBoxStepFour.Enabled = false;
                    this.groupBoxStepThree.Enabled = false;
                    this.groupBoxStepOne.Enabled = true;
                    this.groupBoxStepTwo.Enabled = false;
                    break;
                case 2:
                    this.groupBoxStepSix.Enabled = false;
                    this.groupBoxStepFive.Enabled = false;
                    this.groupBoxStepFour.Enabled = false;
                    this.groupBoxStepThree.Enabled = false;
                    this.groupBoxStepOne.Enabled = true;
                    this.groupBoxStepTwo.Enabled = true;
                    break;
                case 3:
                    this.groupBoxStepSix.Enabled = false;
                    this.groupBoxStepFive.Enabled = false;
                    this.groupBoxStepFour.Enabled = false;
                    this.groupBoxStepThree.Enabled = true;
                    this.groupBoxStepOne.Enabled = true;
                    this.groupBoxStepTwo.Enabled = true;
                    break;
                case 4:
                    this.groupBoxStepSix.Enabled = false;
                    this.groupBoxStepFive.Enabled = false;
                    this.groupBoxStepFour.Enabled = true;
                    this.groupBoxStepThree.Enabled = true;
                    this.groupBoxStepOne.Enabled = true;
                    this.groupBoxStepTwo.Enabled = true;
                    break;
                case 5:
                    this.groupBoxStepSix.Enabled = false;
                    this.groupBoxStepFive.Enabled = true;
                    this.groupBoxStepFour.Enabled = true;
                    this.groupBoxStepThree.Enabled = true;
                    this.groupBoxStepOne.Enabled = true;
                    this.groupBoxStepTwo.Enabled = true;
                    break;
                case 6:
                    this.groupBoxStepSix.Enabled = true;
                    this.groupBoxStepFive.Enabled = true;
                    this.groupBoxStepFour.Enabled = true;
                    this.groupBoxStepThree.Enabled = true;
                    this.groupBoxStepOne.Enabled = true;
                    this.groupBoxStepTwo.Enabled = true;
                    break;
                default: break;
            }
        }

        private void btnDataLoad_Click(object sender, EventArgs e)
        {
            // This button sits in groupBoxStepTwo, which is created with Visible = false, so the
            // user cannot reach this handler.
            this.mainForm.DataLoad();
        }

        /// <summary>
        /// The three fields are parsed in order, and the first one that fails shows its own message
        /// and returns, so DataGroup runs only when all three parse. For example, "0.1", "10" and
        /// "10" arrive as 0.1f, 10f and 10.
        /// </summary>
        private void btnDataGroup_Click(object sender, EventArgs e)
        {
            float DistThres, LODThres; int groupNum;
            try
            {
                DistThres = (float)Convert.ToDouble(this.txtDistThres.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("DistThres is float,Please re-enter", "Error");
                return;
            }
            try
            {
                 LODThres = (float)Convert.ToDouble(this.txtLODThres.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("LODThres is float,Please re-enter", "Error");
                return;
            }
            try
            {
               // Convert.ToInt32 on a string rejects decimals such as "10.5" with a
               // FormatException, and values beyond the int range with an OverflowException. The
               // catch handles both.
               groupNum =  Convert.ToInt32(this.txtGroupNum.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("GroupNum is integer,Please re-enter", "Error");
                return;
            }
            mainForm.DataGroup(DistThres, LODThres, groupNum);
            
        }

        /// <summary>
        /// Both fields are read as floats even though their defaults are whole numbers: "-1" and
        /// "1" arrive as -1f and 1f. A parse failure in either field stops the call.
        /// </summary>
        private void btnGroupProcess_Click(object sender, EventArgs e)
        {
            float NbRun,  CollectMaps;
            try
            {
                // Negative values pass through unchanged, so the default -1 reaches GroupProcess
                // as is.
                NbRun = (float)Convert.ToDouble(this.txtNbRun.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("NbRun is float,Please re-enter", "Error");
                return;
            }
            try
            {
                CollectMaps = (float)Convert.ToDouble(this.txtCollectMaps.Text);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("CollectMaps is float,Please re-enter", "Error");
                return;
            }
            mainForm.GroupProcess(NbRun, CollectMaps);
        }

        private void btnMarkerInsert_Click(object sender, EventArgs e)
        {
            // No parameters are read from this box, and the call goes straight to mainForm.
            mainForm.MarkerInsert();
        }

        private void btnManualProcess_Click(object sender, EventArgs e)
        {
            // No parameters are read here either, and the call is forwarded directly.
            mainForm.ManualProcess();

        }




    }




}
