using SpectralData;
using AuxClasses;

namespace Inspective
{
  /// <summary>
  /// Form to set the parameters Apply Smoothing spectrum filter.
  /// </summary>
  public partial class ApplySmoothingForm : Form
  {
    SpectraSet spectraSet;
    int[]? selIndices;
    bool updating;   // set true when we update algorithm, don't actually do smoothing again

    public ApplySmoothingForm(SpectraSet SpectraSet)
    {
      InitializeComponent();

      spectraSet = SpectraSet;
    }

    /// <summary>
    /// Gets or sets the set number of points from which to calculate the average.
    /// </summary>
    public int NumPoints
    {
      get { return numPointsBox.Value; }
      set { numPointsBox.Value = value; }
    }
    
    /// <summary>
    /// Gets or sets the polynomial order for Savitzky-Golay smoothing.
    /// </summary>
    public int PolynomialOrder
    {
      get { return polynOrderIntegerBox.Value; }
      set { polynOrderIntegerBox.Value = value; }
    }

    /// <summary>
    /// Gets or sets the derivative order for Savitzky-Golay smoothing.
    /// </summary>
    public int DerivativeOrder
    {
      get { return derivOrderIntegerBox.Value; }
      set { derivOrderIntegerBox.Value = value; }
    }

    public int Algorithm
    {
      get { return algorithmComboBox.SelectedIndex; }
      set
      {
        // Suppresses the preview in the SelectedIndexChanged handler while the value is set from
        // code.
        updating = true;
        algorithmComboBox.SelectedIndex = value;
        updating = false;
      }
    }


    private void ApplySmoothingForm_Load(object sender, EventArgs e)
    {
      // SelectedIndex below -1 encodes a multi-selection; its negation is the count, so -4 means 4
      // spectra.
      if (spectraSet.SelectedIndex < -1)
        selectedLabel.Text = (-spectraSet.SelectedIndex).ToString() + " spectra";
      else if (spectraSet.SelectedIndex == -1)
      {
        selectedLabel.Text = "none";
        okButton.Enabled = false;
      }
      else
        selectedLabel.Text = spectraSet[spectraSet.SelectedIndex].Name;

      numPointsBox.Maximum = spectraSet.Wavelengths.Length;

      // With 100 wavelengths the maximum becomes 99, keeping it odd for Savitzky-Golay.
      if (numPointsBox.Maximum % 2 == 0)
        // maximum should be odd number
        numPointsBox.Maximum--;

      // The polynomial order must stay below the point count, so with a 99-point maximum the order
      // may reach 98.
      if (polynOrderIntegerBox.Maximum >= numPointsBox.Maximum)
        polynOrderIntegerBox.Maximum = numPointsBox.Maximum - 1;

      // Must be set before DoSmoothing, which iterates it.
      selIndices = spectraSet.GetSelectedIndices();

      DoSmoothing();
    }

    private void anythingChanged(object? sender, EventArgs e)
    {
      // Savitzky-Golay needs derivative order <= polynomial order < points, with an odd point
      // count. With order 4 and 4 points, points becomes 5.
      if (algorithmComboBox.SelectedIndex == 1)
      {
        if (derivOrderIntegerBox.Value > polynOrderIntegerBox.Value)
          derivOrderIntegerBox.Value = polynOrderIntegerBox.Value;
        if (numPointsBox.Value <= polynOrderIntegerBox.Value)
          numPointsBox.Value = polynOrderIntegerBox.Value + 1;
        if (numPointsBox.Value % 2 == 0)
          numPointsBox.Value++;   // odd number of points needed for polynomial calculation
      }

      // Each preview is one undoable step, so the previous preview is undone before the new one is
      // applied. Without this, changes would stack and Cancel's single Undo would leave earlier
      // previews in place.
      spectraSet.Undo();
      DoSmoothing();
      this.Update();
    }

    private void DoSmoothing()
    {
      List<SpectrumCmd> cmdList = new();

      // check selected algorithm
      if (algorithmComboBox.SelectedIndex == 1)
      {
        // create a new SavitskyGolay filter with the given parameters
        SavitzkyGolay filter = new(numPointsBox.Value, 
          polynOrderIntegerBox.Value, derivOrderIntegerBox.Value);
        for (int i = 0; i < selIndices.Length; i++)
        {
          double[] newValues = filter.Apply(spectraSet[selIndices[i]].Values);
          // A derivative changes the physical meaning of the values, so the spectrum is replaced
          // by a clone whose intensity unit is reset; plain smoothing keeps the spectrum and only
          // swaps values.
          if (derivOrderIntegerBox.Value == 0)
          {
            cmdList.Add(new ChangeValuesSpectrumCmd(newValues, selIndices[i], spectraSet));
          }
          else
          {
            Spectrum newSpectrum = (Spectrum)spectraSet[selIndices[i]].Clone();
            newSpectrum.Values = newValues;
            newSpectrum.IntensityUnit = new();  // change values' unit to unknown
            cmdList.Add(new ReplaceSpectrumCmd(newSpectrum, selIndices[i], spectraSet, ""));
          }
        }
      }
      else // moving average
      {
        // apply smoothing
        for (int i = 0; i < selIndices.Length; i++)
        {
          double[] newValues =
            Smoothing.MovingAverage(spectraSet[selIndices[i]].Values, numPointsBox.Value);

          cmdList.Add(new ChangeValuesSpectrumCmd(newValues, selIndices[i], spectraSet));
        }
      }

      // wrap everything in a combined command
      CombinedCmd combinedCmd = new(cmdList, "Apply smoothing", spectraSet);
      // do it
      spectraSet.Do(combinedCmd);
    }

    private void ApplySmoothingForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Undoes the single combined command left by the last preview, restoring the spectra.
      if (this.DialogResult == DialogResult.Cancel)
      {
        // undo all changes due to the smoothing
        spectraSet.Undo();
      }
    }

    private void algorithmComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      bool polynActive = algorithmComboBox.SelectedIndex == 1;

      polynOrderLabel.Visible = polynActive;
      polynOrderIntegerBox.Visible = polynActive;
      derivOrderLabel.Visible = polynActive;
      derivOrderIntegerBox.Visible = polynActive;

      // Savitzky-Golay needs at least 3 points, since order 1 requires more than 1 point and the
      // count must be odd.
      if (polynActive)
        numPointsBox.Minimum = 3;
      else
        numPointsBox.Minimum = 2;

      if (!updating)
        anythingChanged(sender, e);
    }
  }
}
