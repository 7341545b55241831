/// <summary>
/// Cubic through (t1, y1) and (t2, y2) with slopes d1 and d2 at those ends. Changing the public
/// fields has no effect until CalculateCoefficients runs again.
/// </summary>
public class C1CubicCurve
{
    //Represents an almost-even cubic curve with continous derivatives.
    //Coeffecients for 3rd order polynomial representing same
    float a, b, c, d;
    //Y-value and slope at beginning
    public float y1;
    public float d1;
    //Time at beginning
    public float t1;
    //Y-value and slope at end
    public float y2;
    public float d2;
    //Time at end
    public float t2;

    public float A
    {
        get { return a; }
    }
    public float B
    {
        get { return b; }
    }
    public float C
    {
        get { return c; }
    }
    public float D
    {
        get { return d; }
    }
    //Calculate coefficients a,b,c,d
    public void CalculateCoefficients()
    {
        float t1S = t1 * t1;
        float t2S = t2 * t2;
        float t1C = t1 * t1 * t1;
        float t2C = t2 * t2 * t2;

        float factor11 = (t1C - t2C) - 3 * t1S * (t1 - t2);
        float factor12 = (t1S - t2S) - 2 * t1 * (t1 - t2);
        float factor21 = 2 * (t1 - t2);
        float factor22 = 3 * (t1S - t2S);

        // Requires t1 ≠ t2, since equal times make the denominator zero. Example: y1 = 0, d1 = 0,
        // y2 = 1, d2 = 0 over 0..1 gives a = -2, b = 3, c = d = 0, i.e. 3t² − 2t³.
        a = ((y1 - y2 - d1 * (t1 - t2)) * factor21 - factor12 * (d1 - d2)) / (factor11 * factor21 - factor12 * factor22);
        b = ((d1 - d2) - (a * factor22)) / (factor21);
        c = d1 - 3 * a * t1S - 2 * b * t1;
        d = y1 - a * t1C - b * t1S - c * t1;
    }
    public void CalculateCoefficients(float Y1, float D1, float Y2, float D2)
    {
        y1 = Y1;
        y2 = Y2;
        d1 = D1;
        d2 = D2;
        CalculateCoefficients();
    }

    //Constructors
    public C1CubicCurve()
    {
        t1 = 0;
        t2 = 1;
    }
    public C1CubicCurve(float Y1, float D1, float Y2, float D2)
    {
        y1 = Y1;
        y2 = Y2;
        d1 = D1;
        d2 = D2;
        t1 = 0;
        t2 = 1;

        CalculateCoefficients();
    }
    public C1CubicCurve(float Y1, float D1, float Y2, float D2, float T1, float T2)
    {
        y1 = Y1;
        y2 = Y2;
        d1 = D1;
        d2 = D2;
        t1 = T1;
        t2 = T2;

        CalculateCoefficients();
    }


    //Returns a value at an inputted t based on the cubic formula
    public float GetValAt(float t)
    {
        // Outside t1..t2 the polynomial is extrapolated, not clamped.
        return a * t * t * t + b * t * t + c * t + d;
    }

}
