/// <summary>
/// Value held inside [Min, Max], with out-of-range input clamped to the nearest bound.
/// </summary>
public class Need
{
    private float mCurrent;

    public Need(float min, float max, float current)
    {
        this.Min = min;
        this.Max = max;
        this.Current = current;
    }

    public float Min { get; private set; }

    public float Max { get; private set; }

    public float Current
    {
        get { return mCurrent; }
        set
        {
            if (value < Min)
            {
                mCurrent = Min;
            }
            else if (value > Max)
            {
                mCurrent = Max;
            }
            else
            {
                mCurrent = value;
            }
        }
    }

    public float Value
    {
        // Subtracts Min, then divides by the range. With Min 0 and Max 10, Current 5
        // gives 0.5. Equal Min and Max divides by zero.
        get { return (Current - Min)/(Max - Min); }
    }
}
