namespace Inspective
{
  partial class ApplySmoothingForm
  {
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    ///  Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      label1 = new Label();
      label2 = new Label();
      label3 = new Label();
      algorithmComboBox = new ComboBox();
      okButton = new Button();
      cancelButton = new Button();
      numPointsBox = new AuxControls.IntegerBox();
      selectedLabel = new Label();
      label5 = new Label();
      polynOrderIntegerBox = new AuxControls.IntegerBox();
      polynOrderLabel = new Label();
      derivOrderIntegerBox = new AuxControls.IntegerBox();
      derivOrderLabel = new Label();
      SuspendLayout();
      // 
      // label1
      // 
      label1.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      label1.Location = new Point(0, 48);
      label1.Name = "label1";
      label1.Size = new Size(105, 15);
      label1.TabIndex = 0;
      label1.Text = "Algorithm:";
      label1.TextAlign = ContentAlignment.TopRight;
      // 
      // label2
      // 
      label2.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      label2.Location = new Point(0, 77);
      label2.Name = "label2";
      label2.Size = new Size(105, 15);
      label2.TabIndex = 1;
      label2.Text = "Average over:";
      label2.TextAlign = ContentAlignment.TopRight;
      // 
      // label3
      // 
      label3.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      label3.Location = new Point(0, 17);
      label3.Name = "label3";
      label3.Size = new Size(105, 15);
      label3.TabIndex = 0;
      label3.Text = "Selected:";
      label3.TextAlign = ContentAlignment.TopRight;
      // 
      // algorithmComboBox
      // 
      algorithmComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      algorithmComboBox.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      algorithmComboBox.FormattingEnabled = true;
      algorithmComboBox.Items.AddRange(new object[] { "Moving average", "Savitzky-Golay" });
      algorithmComboBox.Location = new Point(107, 45);
      algorithmComboBox.Name = "algorithmComboBox";
      algorithmComboBox.Size = new Size(123, 23);
      algorithmComboBox.TabIndex = 3;
      algorithmComboBox.SelectedIndexChanged += algorithmComboBox_SelectedIndexChanged;
      // 
      // okButton
      // 
      okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      okButton.DialogResult = DialogResult.OK;
      okButton.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      okButton.Location = new Point(12, 166);
      okButton.Name = "okButton";
      okButton.Size = new Size(75, 23);
      okButton.TabIndex = 4;
      okButton.Text = "OK";
      okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      cancelButton.DialogResult = DialogResult.Cancel;
      cancelButton.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      cancelButton.Location = new Point(93, 166);
      cancelButton.Name = "cancelButton";
      cancelButton.Size = new Size(75, 23);
      cancelButton.TabIndex = 5;
      cancelButton.Text = "Cancel";
      cancelButton.UseVisualStyleBackColor = true;
      // 
      // numPointsBox
      // 
      numPointsBox.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      numPointsBox.Increment = 2;
      numPointsBox.Location = new Point(107, 74);
      numPointsBox.Maximum = 999999;
      numPointsBox.Minimum = 2;
      numPointsBox.Name = "numPointsBox";
      numPointsBox.Size = new Size(67, 23);
      numPointsBox.TabIndex = 6;
      numPointsBox.Text = "3";
      numPointsBox.TextAlign = HorizontalAlignment.Center;
      numPointsBox.Value = 3;
      numPointsBox.ValueChangedByUser += anythingChanged;
      // 
      // selectedLabel
      // 
      selectedLabel.AutoSize = true;
      selectedLabel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      selectedLabel.Location = new Point(107, 17);
      selectedLabel.Name = "selectedLabel";
      selectedLabel.Size = new Size(38, 15);
      selectedLabel.TabIndex = 7;
      selectedLabel.Text = "label4";
      // 
      // label5
      // 
      label5.AutoSize = true;
      label5.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      label5.Location = new Point(176, 77);
      label5.Name = "label5";
      label5.Size = new Size(40, 15);
      label5.TabIndex = 8;
      label5.Text = "points";
      // 
      // polynOrderIntegerBox
      // 
      polynOrderIntegerBox.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      polynOrderIntegerBox.Increment = 1;
      polynOrderIntegerBox.Location = new Point(107, 103);
      polynOrderIntegerBox.Maximum = 64;
      polynOrderIntegerBox.Minimum = 1;
      polynOrderIntegerBox.Name = "polynOrderIntegerBox";
      polynOrderIntegerBox.Size = new Size(67, 23);
      polynOrderIntegerBox.TabIndex = 10;
      polynOrderIntegerBox.Text = "1";
      polynOrderIntegerBox.TextAlign = HorizontalAlignment.Center;
      polynOrderIntegerBox.Value = 1;
      polynOrderIntegerBox.ValueChangedByUser += anythingChanged;
      // 
      // polynOrderLabel
      // 
      polynOrderLabel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      polynOrderLabel.Location = new Point(0, 106);
      polynOrderLabel.Name = "polynOrderLabel";
      polynOrderLabel.Size = new Size(105, 15);
      polynOrderLabel.TabIndex = 9;
      polynOrderLabel.Text = "Polynomial order:";
      polynOrderLabel.TextAlign = ContentAlignment.TopRight;
      // 
      // derivOrderIntegerBox
      // 
      derivOrderIntegerBox.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      derivOrderIntegerBox.Increment = 1;
      derivOrderIntegerBox.Location = new Point(107, 132);
      derivOrderIntegerBox.Maximum = 63;
      derivOrderIntegerBox.Name = "derivOrderIntegerBox";
      derivOrderIntegerBox.Size = new Size(67, 23);
      derivOrderIntegerBox.TabIndex = 13;
      derivOrderIntegerBox.Text = "0";
      derivOrderIntegerBox.TextAlign = HorizontalAlignment.Center;
      derivOrderIntegerBox.ValueChangedByUser += anythingChanged;
      // 
      // derivOrderLabel
      // 
      derivOrderLabel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
      derivOrderLabel.Location = new Point(0, 135);
      derivOrderLabel.Name = "derivOrderLabel";
      derivOrderLabel.Size = new Size(105, 15);
      derivOrderLabel.TabIndex = 12;
      derivOrderLabel.Text = "Derivative order:";
      derivOrderLabel.TextAlign = ContentAlignment.TopRight;
      // 
      // ApplySmoothingForm
      // 
      AutoScaleDimensions = new SizeF(7F, 15F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(247, 201);
      Controls.Add(derivOrderIntegerBox);
      Controls.Add(derivOrderLabel);
      Controls.Add(polynOrderIntegerBox);
      Controls.Add(polynOrderLabel);
      Controls.Add(label5);
      Controls.Add(selectedLabel);
      Controls.Add(numPointsBox);
      Controls.Add(cancelButton);
      Controls.Add(okButton);
      Controls.Add(algorithmComboBox);
      Controls.Add(label2);
      Controls.Add(label3);
      Controls.Add(label1);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      this.MdiChildrenMinimizedAnchorBottom = false;
      MinimizeBox = false;
      Name = "ApplySmoothingForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Apply Smoothing";
      FormClosing += ApplySmoothingForm_FormClosing;
      Load += ApplySmoothingForm_Load;
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion

    private Label label1;
    private Label label2;
    private Label label3;
    private ComboBox algorithmComboBox;
    private Button okButton;
    private Button cancelButton;
    private AuxControls.IntegerBox numPointsBox;
    private Label selectedLabel;
    private Label label5;
    private AuxControls.IntegerBox polynOrderIntegerBox;
    private Label polynOrderLabel;
    private AuxControls.IntegerBox derivOrderIntegerBox;
    private Label derivOrderLabel;
  }
}
