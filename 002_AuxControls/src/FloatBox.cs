/*
 * Holds a float that is edited as text, and keeps the stored value and the displayed text in step.
 * Typed text becomes the value only through ParseText, on Return, Tab, the arrow keys or focus
 * loss; Escape discards the typing by redisplaying the stored value. Each path that changes the
 * value runs Constrain, then DisplayValue, then raises an event. Code-driven changes raise
 * ValueChanged, and keyboard or text edits raise ValueChangedByUser followed by ValueChanged. The
 * Minimum and Maximum setters keep the two bounds ordered, so clamping never faces an empty range.
 */
namespace AuxControls;
using System.ComponentModel;

[Description("A text box for floats")]
[DefaultEvent("ValueChanged")]
[DefaultProperty("Value")]    
[DefaultBindingProperty("Value")]
public class FloatBox : ScalingTextBox
{
    private float value = 0f;
    private float increment = 0f;
    private float minimum = 0f;
    private float maximum = 100f;
    private bool ensureMinMax = true;
    /// <summary>
    /// Set while ParseText runs, so a nested ParseText returns at once instead of parsing the text
    /// it is rewriting, for example one triggered by a handler that moves focus.
    /// </summary>
    private bool updating = false;

    [Category("Data")]
    [DefaultValue(0)]
    [Description("The content of this control as a float value")]
    [Bindable(true)]
    public float Value
    {
        get => value;
        set
        {
            // The comparison comes before clamping, so with Maximum 100 and Value already 100,
            // setting 150 clamps back to 100 yet still raises ValueChanged.
            if (value != this.value)
            {
                this.value = value;
                Constrain();
                DisplayValue();
                OnValueChanged();
            }
        }
    }

    [Category("Data")]
    [DefaultValue(0)]
    [Description("The increment for arrow keys (0 = automatic)")]
    public float Increment
    {
        get => increment;
        set
        {
            if (value < 0) throw new ArgumentOutOfRangeException(nameof(Increment), "Increment out of range");
            increment = value;
        }
    }

    [Category("Data")]
    [DefaultValue(100)]
    [Description("The maximum value")]
    [RefreshProperties(RefreshProperties.All)]
    public float Maximum
    {
        get => maximum;
        set
        {
            maximum = value;
            // Lowering the maximum below the minimum pulls the minimum down with it; ValueChanged
            // is raised only if the value itself had to move.
            if (minimum > maximum) minimum = maximum;
            if (Constrain())
            {
                DisplayValue();
                OnValueChanged();
            }
        }
    }

    [Category("Data")]
    [DefaultValue(0)]
    [Description("The minimum value")]
    [RefreshProperties(RefreshProperties.All)]
    public float Minimum
    {
        get => minimum;
        set
        {
            minimum = value;
            if (minimum > maximum) maximum = minimum;
            if (Constrain())
            {
                DisplayValue();
                OnValueChanged();
            }
        }
    }

    [Category("Data")]
    [DefaultValue(true)]
    [Description("If the Minimum and Maximum values should be ensured")]
    [RefreshProperties(RefreshProperties.All)]
    public bool EnsureMinMax
    {
        get => ensureMinMax;
        set
        {
            ensureMinMax = value;
            if (Constrain())
            {
                DisplayValue();
                OnValueChanged();
            }
        }
    }

    public event EventHandler? ValueChanged;
    public event EventHandler? ValueChangedByUser;

    protected virtual void OnValueChanged()
    {
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnValueChangedByUser()
    {
        // ValueChangedByUser is raised first and ValueChanged second, so listeners on ValueChanged
        // see user edits too.
        ValueChangedByUser?.Invoke(this, EventArgs.Empty);
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        switch (e.KeyCode)
        {
            case Keys.Return:
                // Suppressing the key press keeps Return from reaching the text box as a
                // character; Tab is left unsuppressed so focus still moves.
                e.SuppressKeyPress = true;
                ParseText();
                break;
            case Keys.Tab:
                ParseText();
                break;
            case Keys.Up:
            case Keys.Down:
                int sign = e.KeyCode == Keys.Up ? 1 : -1;
                ParseText();

                // Scaling by 1+1e-5 lifts a value that a float holds slightly below a power of ten
                // onto that decade before the logarithm is taken.
                var d = value*(1+1e-5);
                double step;
                if (increment > 0)
                {
                    step = increment;
                }
                else if (value == 0)
                {
                    step = 0.1f;
                }
                else
                {
                    // Without a set increment, the step is the power of ten of the value's leading
                    // digit: for 3, d is 3.00003 and step is 1.
                    step = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))));
                }
                // Adding the step and rounding to a whole number of steps snaps the result onto
                // the step grid: 3 up gives round(4.00003) = 4, and 3.7 up gives round(4.700037) =
                // 5.
                d = Convert.ToInt32((d+sign*step)/step)*step;
                // An automatic step that lands on zero instead stops at 0.9 of the step on the
                // same side, so Down from 1 gives 0.9 and Up from -1 gives -0.9; the next press
                // then moves by a tenth.
                if (d == 0 && increment <= 0)
                {
                    d = -sign * step * 0.9;
                }
                this.value = (float)d;
                Constrain();
                DisplayValue();
                OnValueChangedByUser();

                e.SuppressKeyPress = true;
                break;
            case Keys.Escape:
                // Rewrites the text from the stored value, dropping whatever was typed.
                DisplayValue();
                e.SuppressKeyPress = true;
                break;
        }
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        ParseText();
    }

    private void ParseText()
    {
        if (updating) return;

        updating = true;
        try
        {
            var oldValue = value;
            // A ',' is turned into '.' because the invariant format reads ',' as a group
            // separator, so "1,5" becomes 1.5. A failed parse sets the value to 0, which is
            // treated as a change unless the old value was already 0.
            float.TryParse(this.Text.Replace(',','.'), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out this.value);
            if (value != oldValue)
            {
                Constrain();
                DisplayValue();
                OnValueChangedByUser();
            }
            else
            {
                // The text is rewritten even without a change, so it shows the formatted value
                // rather than what was typed.
                DisplayValue();
            }
        }
        finally
        {
            updating = false;
        }
    }

    private void DisplayValue()
    {
        Text = AuxClasses.NumberConversion.FloatToString(this.value, 6);
    }

    private bool Constrain()
    {
        // Returns true only when it moved the value, which callers use to decide whether to
        // redisplay and raise ValueChanged. The setters keep minimum ≤ maximum, so at most one
        // bound applies. With EnsureMinMax off nothing is clamped, and switching it back on clamps
        // at once.
        if (!ensureMinMax) return false;

        if (value < minimum)
        {
            value = minimum;
            return true;
        }

        if (value > maximum)
        {
            value = maximum;
            return true;
        }

        return false;
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        // The height is recomputed from the height before scaling, rounded to nearest, and
        // replaces whatever height the base scaling set: 20 px at factor 1.5 gives 30.
        int oldHeight = this.Height;
        base.ScaleControl(factor, specified);
        this.Height = (int)(oldHeight * factor.Height + 0.5f);
    }
}
