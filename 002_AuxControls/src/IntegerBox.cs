/*
 * Holds an int that is edited as text, following the same flow as FloatBox. Typed text becomes the
 * value only through ParseText, on Return, Tab, the arrow keys or focus loss, and Escape restores
 * the display from the stored value. Each change is clamped by Constrain, shown by DisplayValue
 * and reported through ValueChanged; keyboard and text edits raise ValueChangedByUser first. The
 * arrow keys step by Increment or by the power of ten of the value's leading digit, without the
 * snapping onto a step grid that FloatBox applies.
 */
namespace AuxControls;
using System.ComponentModel;

[Description("A text box for integers")]
[DefaultEvent("ValueChanged")]
[DefaultProperty("Value")]
[DefaultBindingProperty("Value")]
public class IntegerBox : ScalingTextBox
{
    private int value = 0;
    private int increment = 0;
    private int minimum = 0;
    private int maximum = 100;
    private bool ensureMinMax = true;
    /// <summary>
    /// Set while ParseText runs, so a nested ParseText, such as one reached through focus loss
    /// caused by an event handler, returns at once.
    /// </summary>
    private bool updating = false;

    [Category("Data")]
    [DefaultValue(0)]
    [Description("The content of this control as an integer value")]
    [Bindable(true)]
    public int Value
    {
        get => value;
        set
        {
            // The comparison comes before clamping, so asking for a value beyond a bound raises
            // ValueChanged even when clamping restores the old value.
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
    public int Increment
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
    public int Maximum
    {
        get => maximum;
        set
        {
            maximum = value;
            // Lowering the maximum below the minimum drags the minimum along; ValueChanged is
            // raised only when the value had to move.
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
    public int Minimum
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
        // ValueChangedByUser goes first, then ValueChanged, so ValueChanged listeners also see
        // user edits.
        ValueChangedByUser?.Invoke(this, EventArgs.Empty);
        ValueChanged?.Invoke(this, EventArgs.Empty);
    }


    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        switch (e.KeyCode)
        {
            case Keys.Return:
                // Return is suppressed so it is not passed on as a character; Tab is not
                // suppressed, so focus still leaves.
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

                int step;
                if (increment > 0)
                {
                    step = increment;
                }
                else if (value == 0)
                {
                    step = 1;
                }
                else
                {
                    // The automatic step is the power of ten of the leading digit: 37 gives 10,
                    // and -250 gives 100.
                    step = Convert.ToInt32(Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value)))));
                }
                // The step is added as is, without rounding to a multiple: 37 up gives 47, and 35
                // up with Increment 10 gives 45.
                this.value += sign * step;
                // Landing on zero with an automatic step moves to 9/10 of the step on the same
                // side: Down from 10 gives 9 and Up from -10 gives -9. The multiplication happens
                // before the integer division, so with step 1 the result 9/10 is 0 and Down from 1
                // still ends on 0.
                if (value == 0 && increment <= 0)
                {
                    value = -sign * step * 9/10;
                }
                Constrain();
                DisplayValue();
                OnValueChangedByUser();


                e.SuppressKeyPress = true;
                break;
            case Keys.Escape:
                // Rewrites the text from the stored value, discarding what was typed.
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
            // NumberStyles.Any with the invariant format accepts group separators, so "1,000"
            // reads as 1000. A failed parse sets the value to 0, which counts as a change unless
            // the old value was 0.
            int.TryParse(this.Text, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out this.value);
            if (value != oldValue)
            {
                Constrain();
                DisplayValue();
                OnValueChangedByUser();
            }
            else
            {
                // The text is rewritten even when the value is unchanged, which normalises what
                // was typed.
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
        Text = value.ToString();
    }

    private bool Constrain()
    {
        // Returns true only when it moved the value, and callers use that to decide whether to
        // redisplay and raise ValueChanged. Because minimum ≤ maximum is kept, at most one bound
        // applies; with EnsureMinMax off, no clamping happens.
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
        // Replaces the height set by base scaling with the pre-scaling height times the factor,
        // rounded to nearest: 23 px at 1.25 gives 29.
        int oldHeight = this.Height;
        base.ScaleControl(factor, specified);
        this.Height = (int)(oldHeight * factor.Height + 0.5f);
    }

}
